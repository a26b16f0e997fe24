namespace myNameSpace {
    /// <summary>
    /// Sound effect ids; Sound_Manager loads the clip of the same name from Resources/Sounds.
    /// </summary>
    public enum Sound {
        Arrow_Fire,
        Arrow_Hit,
        Arrow_Deflect,
        Countered,
        Minion_Dead,
        Minion_Sword,
        Sword_Kill,
        Sword_Hit,
        Sword_Wrong,
        Footsteps_Hero,
        Open_Map,
        BulletTime_In,
        BulletTime_Out,
        ComboButton,
        ExperienceTick,
        Ding,
        Menu_Click,
    }
}
