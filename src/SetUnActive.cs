/*
 * Turns the GameObject carrying this component off or on when called.
 */
using UnityEngine;

public class SetUnActive : MonoBehaviour
{
	public SetUnActive()
	{
	}

	public void SetUnactive()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Callable while the object is inactive, since plain method calls ignore active state.
	/// </summary>
	public void SetActive()
	{
		this.gameObject.SetActive(true);
	}	
}
