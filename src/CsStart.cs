/*
 * Entry component: on Start it keeps the start canvas across scene loads and passes the hot-update
 * object to CsMain.startGame.
 */
using UnityEngine;
using Core;

public class CsStart : MonoBehaviour {
	public GameObject startCanvas;
    public GameObject hotUpdateGO;

    // Use this for initialization
    void Start () {
		DontDestroyOnLoad (startCanvas);
        CsMain.Instance.startGame(hotUpdateGO);
	}
}
