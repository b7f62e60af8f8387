using System; // basic system types
using System.Collections.Generic; // to use collections
using System.Linq; // to sort lists
using System.Text; // for manipulating texts

using UnityEngine;

/// <summary>
/// Sent as int by thankHasPerk; keep this order on all peers.
/// </summary>
public enum PerkTypes{None, Time, Grenade, Heart, Shield} // perk types available in the game
