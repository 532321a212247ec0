namespace LORNEREX.Runtime.Gameplay.Logic.MenuGames.Bears
{
    /// <summary>
    /// Marks the skill a bear's menu card presents.
    /// </summary>
    public interface ISkill
    {
    }
}
