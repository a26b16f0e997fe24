using System;

/// <summary>
/// The cut-scene shown when an enemy knight first comes into view. One at a time.
/// </summary>
public class Hero_Intro {

    private static bool active;

    public static void Init() {
        active = false;
    }

    public static bool IsActive() {
        return active;
    }

    public Hero_Intro(Hero hero) {
        throw new NotImplementedException();
    }
}
