/*
 * Mutable park state: current and maximum food, employees, the last simulation update time and
 * tick, unlocked extensions, and remaining respawn data per material supplier.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;


namespace GalsaNia.Quatatia.Park
{
  public interface IPark
  {
    int CurrentFood { get; set; }
    int MaxFood { get; set; }
    List<VOEmployee> Employees { get; set; }
    /// <summary>
    /// The last update is kept both as a DateTime here and as an int tick below.
    /// </summary>
    DateTime last_sim_update { get; set; }
    int last_sim_tick { get; set; }

    List<string> UnlockedExtensions { get; set; }

    /// <summary>
    /// Keyed by string, with one VOMaterialSupplierRespawnRemaining per key.
    /// </summary>
    Dictionary<string, VOMaterialSupplierRespawnRemaining> MaterialSupplierRespawnRemainings { get; set; }
  }
}
