/*
 * Shows the end-of-game window: Show resets a timer and queues, through TaskManager, a coroutine
 * that plays the "gameover" animation for one second and then swaps it for a still image. The
 * window then closes itself and the "RotationModelUI" window and returns to the previous UI,
 * either on a button click or once Update has counted five seconds of shown time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameOver : UIWindow 
{
	private GameObject m_animation;
	private GameObject m_Image;
	private float m_ftime;

	public override void Init(string szName)
	{
		m_animation = transform.Find ("gameover").gameObject;
		m_Image = transform.Find ("Image").gameObject;
		m_animation.SetActive (false);
		m_Image.SetActive (false);
		base.Init (szName);
	}

	public override void Show()
	{
		// Starting from zero gives each showing its own five-second countdown in Update.
		m_ftime = 0;
		UnitySingleton<TaskManager>.Instance.PushTask (GameOverAnimation ());
		base.Show ();
	}


	public IEnumerator GameOverAnimation()
	{
		m_animation.SetActive (true);
		m_animation.transform.GetComponent<Animator> ().Play ("gameover");
		m_Image.SetActive (false);
		yield return new WaitForSeconds(1f);
		m_animation.SetActive (false);
		m_Image.SetActive (true);
		yield break;
	}

	public void OnButtonClick()
	{
		UnitySingleton<UIManager>.Instance.CloseUI (this);
		UnitySingleton<UIManager>.Instance.CloseUI ("RotationModelUI");
		UnitySingleton<UIManager>.Instance.ReturnLastUI ();
	}

	public void Update()
	{
		if (!IsShowing ()) 
		{
			return;
		}
		m_ftime += Time.deltaTime;
		if (m_ftime >= 5) 
		{
			UnitySingleton<UIManager>.Instance.CloseUI (this);
			UnitySingleton<UIManager>.Instance.CloseUI ("RotationModelUI");
			UnitySingleton<UIManager>.Instance.ReturnLastUI ();
		}
	}
}
