// Stands in for FunctionPeriodic of the outside utility library. The game only resets it
// (GameHandler's Awake) and never starts a periodic function, so there is nothing to reset.
public class FunctionPeriodic {

    public static void Init_Static() {
    }
}
