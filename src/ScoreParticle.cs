using System; // basic system types
using System.Collections.Generic; // to use collections
using System.Linq; // to sort lists
using System.Text; // for manipulating texts

using UnityEngine;

public class ScoreParticle : MonoBehaviour {
	

	public GameObject scoreParticlePrefab; // score particle prefab :)

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Each call makes a new instance that removes itself after 4 seconds.
	/// </summary>
	public void CreateScoreParticle(Vector3 position){ // creates a score particle at the given position
		GameObject scoreParticle = Instantiate(scoreParticlePrefab); // instantiate the score particle prefab
		scoreParticle.transform.position = position; // set the position of score particle
		Destroy (scoreParticle, 4.0f); // destroy the score particle after 4 seconds
	}
}
