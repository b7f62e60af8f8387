using System; // basic system types
using System.Collections.Generic; // to use collections
using System.Linq; // to sort lists
using System.Text; // for manipulating texts

using UnityEngine;


/// <summary>
/// Sent as int over the network; keep this order on all peers.
/// </summary>
public enum MoveDirection {Left, Right, Up, Down, None} //  the enemy can just move of these four directions
