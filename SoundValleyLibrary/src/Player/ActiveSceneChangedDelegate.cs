/*
 * Signature for callbacks given the sender and the changed scene entry.
 */
namespace SoundValleyLibrary.Player
{
    public delegate void ActiveSceneChangedDelegate(object sender, ScenePlayerListEntry sceneEntryChanged);
}
