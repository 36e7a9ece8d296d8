/*
 * Whenever this object is enabled, it sets the Android_Unity_Ads ChaPing_Id to 1002 and calls
 * ChaPingShow.
 */
using UnityEngine;

public class Set1002 : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	// Функция OnEnable()
	void OnEnable ()	{
		Android_Unity_Ads.ChaPing_Id = 1002;
		Android_Unity_Ads.ChaPingShow ();
	}
}
