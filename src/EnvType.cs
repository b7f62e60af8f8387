using System; // basic system types
using System.Collections.Generic; // to use collections
using System.Linq; // to sort lists
using System.Text; // for manipulating texts

using UnityEngine;


/// <summary>
/// Sensors decide blocking by component and tag, not by this enum.
/// </summary>
public enum EnvType {Brick, Concerete, Lava, Bomb} // Types of environment blocks :)
