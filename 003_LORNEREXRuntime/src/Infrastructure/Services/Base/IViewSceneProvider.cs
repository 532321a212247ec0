/*
 * Maps a level number to the name of its view scene.
 */
namespace LORNEREX.Runtime.Infrastructure.Services.Base
{
    public interface IViewSceneProvider
    {
        string GetSceneNameByLevel(int level);
    }
}
