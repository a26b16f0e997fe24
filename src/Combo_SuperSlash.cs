/// <summary>
/// The SuperSlash combo. GameHandler calls Update_Static every battle frame.
/// </summary>
public class Combo_SuperSlash {

    public static void Update_Static() {
        throw new System.NotImplementedException();
    }
}
