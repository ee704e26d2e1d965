/*
 * Eases the camera's y toward 20 after the engine reports a loss and toward 0 otherwise, closing
 * 1% of the gap each frame; x and z are the values cached in Start and are written back every
 * frame.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour {

	public NewEngineEvenspacedBranches target; // Reference to the engine.
	Vector3 pos; // Position of the camera.
	bool onIpad = false;

	void Start () {
		pos = transform.position;
	}
	
	void Update () {

		if(target.gameState == GameState.Lost)
		{
			pos.y = Mathf.Lerp (pos.y, 20, 0.01f);
		}
		else if(onIpad)
		{
			pos.y = Mathf.Lerp (pos.y, -0.7f, 0.01f);
		}
		else
		{
			pos.y = Mathf.Lerp (pos.y, 0, 0.01f);
		}
		transform.position = pos;
	}
}
