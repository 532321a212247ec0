/*
 * Identifiers for every sound: main themes, UI cues, game events, move, attack and ability sounds
 * for each unit, and ambient tracks.
 */
namespace LORNEREX.Runtime.Sounds
{
    public enum SoundsID
    {
        /// <summary>
        /// Values 1 to 3 line up with SoundMainThemeType. The ambient tracks at 57 to 59 share
        /// names with AmbientSoundType but not its values, which are 1 to 3.
        /// </summary>
        None = 0,
        MainMenu = 1,
        Level = 2,
        Editor = 3,
        
        UIButtonClick = 4,
        UIButtonHover = 5,
        UIButtonClose = 6,
        NodeSelect = 7,
        NodeConnect = 8,
        NodeDisconnect = 9,
        UnitSelect = 10,
        Purchase = 11,
        PurchaseMove = 12,
        PurchaseCancel = 13,
        UnitSell = 14,
        LevelUp = 15,
        Achievement = 16,
        WaveEnd = 17,
        WaveBegin = 18,
        LevelLose = 19,
        LevelWin = 20,
        BatteryLow = 21,
        
        MyWayOut1 = 22,
        MyWayOut2 = 23,
        
        BeekeeperStep = 24,
        
        BortnikMove = 25,
        BortnikAttack = 26,
        BortnikAbility = 27,
        
        StaplerMove = 28,
        StaplerAttack = 29,
        StaplerAbility = 30,
        
        SmokerMove = 31,
        SmokerAttack = 32,
        SmokerExplode = 33,
        SmokerAbility = 34,
        
        GeneratorMove = 35,
        GeneratorAllyUnitBuff = 36,
        GeneratorDead = 37,
        
        PlayerUnitDead = 38,
        
        AntMove = 39,
        AntAttack = 40,
        
        BombardierMove = 41,
        BombardierAttack = 42,
        BombardierAbility = 43,
        
        // Not havefile WaspAbility
        WaspMove = 45,
        /// <summary>
        /// Value 44 is unused, so WaspMove is 45 rather than following BombardierAbility at 43.
        /// </summary>
        WaspAttack = 46,
        
        // Not havefile BeetleAbility
        BeetleMove = 47,
        /// <summary>
        /// Beetle also has no ability entry, but its values continue without a gap.
        /// </summary>
        BeetleAttack = 48,
        
        EnemyDead = 49,
        SetPreviousWave = 50,
        GeneratorAbilityStart = 51,
        BaseAttacked = 52,
        UnitAttacked = 53,
        ProgrammerAbilityActivation = 54,
        ConstructorAbilityActivation = 55,
        BortnikAdditionalAttack = 56,
        
        AfternoonLevel = 57,
        EveningLevel = 58,
        NightLevel = 59
    }
}
