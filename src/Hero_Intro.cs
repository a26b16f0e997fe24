/// <summary>
/// The cut-scene shown when an enemy knight first comes into view. One at a time: the camera goes
/// to the knight and the player waits while the knight plays its intro, 2 s of unscaled time.
/// </summary>
public class Hero_Intro {

    private const float INTRO_TIME = 2f;

    private static bool active;

    public static void Init() {
        active = false;
    }

    public static bool IsActive() {
        return active;
    }

    public Hero_Intro(Hero hero) {
        active = true;
        bool activeControls = GameHandler.activeControls;
        GameHandler.activeControls = false;
        GameHandler.forceActiveCamera = true;
        GameHandler.GetCameraFollowPosition = hero.GetPosition;
        hero.PlayAnimHeroIntro();
        FunctionTimer.NewTimer(() => {
            active = false;
            GameHandler.activeControls = activeControls;
            GameHandler.forceActiveCamera = false;
            GameHandler.GetCameraFollowPosition = null;
        }, INTRO_TIME, true);
    }
}
