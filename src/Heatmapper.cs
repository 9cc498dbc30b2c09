/*
 * A Unity component whose constructor, Start and Update do nothing.
 */
using UnityEngine;

public class Heatmapper : MonoBehaviour {
  public Heatmapper() { }

  private void Start() { }

  private void Update() { }
}
