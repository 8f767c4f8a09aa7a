/*
 * Contract to enter steals at a given Transform, exit, and report InSteals.
 */
using UnityEngine;

namespace Core.Interfaces
{
    public interface ISteals
    {
        bool InSteals { get; }
        void GoToSteals(Transform stealTransform);
        void ExitSteals();
    }
}
