/*
 * Switches a second bundle in and out at set times, measured by a timer that Update advances from
 * zero each frame. Inside either of two time windows it activates the bundle, then eases the main
 * camera and the bundle toward target x positions. Between the windows and after the second one,
 * it schedules deactivation half a second later and eases both back to the x values cached in
 * Start. After timeToRotateCamera the camera also rolls toward 180 degrees on z.
 */
using UnityEngine;

public class BundleControl : MonoBehaviour 
{
	public GameObject firstBundle;
	public GameObject secondBundle;
	public float timeToStartSecondBundle;
	public float timeToEndSecondBundle;
	public float timeToStartSecondBundle2;
	public float timeToEndSecondBundle2;
	public float timeToRotateCamera;
	public float cameraSecondBundlePosX = 1.5f;
	public float secondBundlePosX = 3f;
	float bundleTimer;
	float initCameraSecondBundlePosX;
	float initSecondBundlePosX;
	void Start () 
	{
		initCameraSecondBundlePosX = Camera.main.transform.position.x;
		if(secondBundle != null)
		{
			initSecondBundlePosX = secondBundle.transform.position.x;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The window bounds are strict, so at exactly an edge neither branch runs; the frame that
		// activates the bundle does no easing.
		if((bundleTimer > timeToStartSecondBundle && bundleTimer < timeToEndSecondBundle) || (bundleTimer > timeToStartSecondBundle2 && bundleTimer < timeToEndSecondBundle2))
		{
			if(!secondBundle.activeSelf)
			{
				secondBundle.SetActive (true);
			}
			else
			{
				if(Camera.main.transform.position.x != cameraSecondBundlePosX)
				{
					Vector3 temp;
					temp = Camera.main.transform.position;
					// A factor of 0.1 closes a tenth of the gap each frame, so going from 0 toward
					// 1.5 gives 0.15, then 0.285.
					temp.x = Mathf.Lerp (temp.x, cameraSecondBundlePosX, 0.1f);
					Camera.main.transform.position = temp;

					temp = secondBundle.transform.position;
					temp.x = Mathf.Lerp (temp.x, secondBundlePosX, 0.1f);
					secondBundle.transform.position = temp;
				}
			}
		}
		if((bundleTimer > timeToEndSecondBundle && bundleTimer < timeToStartSecondBundle2) || bundleTimer > timeToEndSecondBundle2)
		{
			// IsInvoking stops deactivations from stacking up; while one is pending, the easing
			// back already runs.
			if(secondBundle.activeSelf && !IsInvoking("DeactivateSecondBundle"))
			{
				Invoke ("DeactivateSecondBundle", 0.5f);
			}
			else
			{
				if(Camera.main.transform.position.x != initCameraSecondBundlePosX)
				{
					Vector3 temp;
					temp = Camera.main.transform.position;
					temp.x = Mathf.Lerp (temp.x, initCameraSecondBundlePosX, 0.1f) ;
					Camera.main.transform.position = temp;

					temp = secondBundle.transform.position;
					temp.x = Mathf.Lerp (temp.x, initSecondBundlePosX, 0.1f);
					secondBundle.transform.position = temp;
				}
			}
		}

		if(Camera.main.transform.eulerAngles.z != 180 && bundleTimer > timeToRotateCamera)
		{
			Vector3 temp;
			temp = Camera.main.transform.eulerAngles;
			temp.z = Mathf.Lerp (temp.z, 180, 0.1f);
			Camera.main.transform.eulerAngles = temp;
		}

		bundleTimer += Time.deltaTime;
	}

	void DeactivateSecondBundle()
	{
		secondBundle.SetActive (false);
	}
}
