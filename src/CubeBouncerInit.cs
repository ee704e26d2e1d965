/*
 * Every spawnTime seconds, spawns a copy of the cube prefab above cubeParent at a random
 * horizontal offset and size, parented to cubeParent, up to maxCount copies in total.
 */
using UnityEngine;

public class CubeBouncerInit : MonoBehaviour
{
	public GameObject cube;

	public Transform cubeParent;

	public float spawnHeight;

	public int maxCount;

	public float spawnTime = 3f;

	private int counter;

	private float spawnTimer;

	private bool oldPlatform;

	private void Start()
	{
	}

	private void Update()
	{
		if (!this.oldPlatform)
		{
			if (this.spawnTimer > this.spawnTime)
			{
				this.SpawnCube();
				this.spawnTimer = 0f;
			}
			this.spawnTimer += Time.deltaTime;
		}
	}

	private void SpawnCube()
	{
		// counter only grows, so spawning stops for good at maxCount.
		if (this.counter < this.maxCount)
		{
			Transform cubeTransform = ((GameObject)Object.Instantiate(this.cube, this.cubeParent.position + Vector3.up * this.spawnHeight + Vector3.right * Random.Range(-2f, 2f), Quaternion.identity)).transform;
			Vector3 localScale = cubeTransform.localScale;
			// x and y get the same new value, the original x times 1 to 2; z is unchanged.
			localScale.x = localScale.y = localScale.x * Random.Range(1f, 2f);
			cubeTransform.localScale = localScale;
			cubeTransform.parent = this.cubeParent;
			this.counter++;
		}
	}
}
