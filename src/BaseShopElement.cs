/*
 * Gives shop components an Inspector-set Price, which defaults to 1000.
 */
using UnityEngine;

[AddComponentMenu("")]
public abstract class BaseShopElement : MonoBehaviour
{
	#region Variables

	[SerializeField] int _price = 1000;

	#endregion
	#region Properties

	public int Price {
		get { return _price; }
	}

	#endregion
}
