using System;
using myNameSpace;

/// <summary>
/// A special action a knight is performing. Hero runs Update every frame until it returns true,
/// and forwards its animation events.
/// </summary>
public class Hero_Action {

    public bool Update() {
        throw new NotImplementedException();
    }

    public void OnAnimComplete(UnitAnimType unitAnimType) {
        throw new NotImplementedException();
    }

    public void OnAnimTrigger(string trigger) {
        throw new NotImplementedException();
    }
}
