using System; // basic system types
using System.Collections.Generic; // to use collections
using System.Linq; // to sort lists
using System.Text; // for manipulating texts

using UnityEngine;

public enum EnemyType {weak, jeep1, jeep2, normal ,strongBlue, strongYellow }
