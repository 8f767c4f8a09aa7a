/*
 * Entity modes: free, inventory, craft, dialogue, cutscene or paused.
 */
namespace UnityWrapper.Player
{
    public enum AllEntityStates
    {
        Free,
        Inventory,
        Craft,
        Dialogue,
        Cutscene,
        Paused
    }
}
