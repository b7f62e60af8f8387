using System; // basic system types
using System.Collections.Generic; // to use collections
using System.Linq; // to sort lists
using System.Text; // for manipulating texts

using UnityEngine;

/// <summary>
/// Set on a bullet as its shooter to mark who fired it.
/// </summary>
public enum CharacterType // types for player and enemy :)
{ 
	player, enemy
}
