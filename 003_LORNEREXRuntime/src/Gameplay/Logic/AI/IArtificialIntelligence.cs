/*
 * Contract for an AI attached to a CharacterBase user. It exposes position, reach and enemy type,
 * and offers Tick and KillAI calls.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.AI
{
    public interface IArtificialIntelligence
    {
        CharacterBase User { get; }
        Vector3 Position { get; }
        float Reach { get; }
        EnemyType Type { get; }

        void Tick();
        void KillAI();
    }
}
