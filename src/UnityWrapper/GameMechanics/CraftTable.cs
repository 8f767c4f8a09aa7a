/*
 * On interaction, sets the interactor's configured state and opens the craft panel along with the
 * interactor's inventory in crafting view.
 */
using Core.Interfaces;
using UnityEngine;
using UnityWrappers.LevelDesign;

namespace UnityWrapper.GameMechanics
{
    public class CraftTable : TriggerWrapperBase
    {
        public override void Interact(IInteractor interactor)
        {
            interactor.SetInteractorState(_stateSetToInteractor);
            UIManager.Instance.ShowCraftUI();
            UIManager.Instance.ShowInventoryUICraft(interactor.InventoryOwner);

        }
    }

}
