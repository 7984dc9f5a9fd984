/*
 * Copies the sorting layer name and order set on the fields onto the ParticleSystem's Renderer
 * once, at Start; later field edits have no effect.
 */
using UnityEngine;

public class ParticleSortingLayer : MonoBehaviour
{
	public string sortingLayerName = "Default";
	public int sortingOrder = 2;
	
	void Start ()
	{
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = sortingLayerName;
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortingOrder;	
	}
}
