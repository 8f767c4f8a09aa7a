/*
 * Snapshot of an entity for saving: name, active flag, position, carried items and health.
 */
using System.Collections.Generic;
using Core.Models;
using UnityEngine;

namespace Core.Interfaces
{
    public interface ISaveble
    {
        string NameEntity { get; }
        bool IsActive { get; }
        Vector3 Position { get; }

        List<Item> Items {  get; }

        float Health { get; }
    }
}
