/*
 * Serializable bundle of one player's backend save: player info, bears, achievements, tutorial
 * steps and backend user data. Its HashSet<ETutorialStep> is among the types both AOT enforcers
 * register.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Player;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Meta;
using LORNEREX.Runtime.TutorialSystem;

namespace LORNEREX.Runtime.Infrastructure.DataService
{
    [Serializable]
    public class PlayerBackendSaveData
    {
        public PlayerInfo PlayerInfo;
        public BearsData BearsData;
        public AchievementsData AchievementsData;
        public HashSet<ETutorialStep> TutorialSteps;
        public BackendUserData BackendUserData;
    }
}
