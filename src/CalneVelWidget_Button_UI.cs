/// <summary>
/// Button of the cross-promo widget: the same pointer delegates as Button_UI, under the name its
/// panel looks up.
/// </summary>
public class CalneVelWidget_Button_UI : Button_UI {
}
