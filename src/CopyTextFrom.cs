/*
 * Every frame copies the text of another Text component into the Text on this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class CopyTextFrom : MonoBehaviour
{
	public Text text;

	private void Update()
	{
		base.transform.GetComponent<Text>().text = this.text.text;
	}
}
