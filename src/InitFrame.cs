/*
 * Drives the startup screen, which has a progress bar and a one-button message box. Init hides
 * both and hooks the OK button so that it always quits the app. When the last ShowMessage call
 * used VERSION with a non-empty URL, the button opens that URL before quitting. ShowMessage
 * records the type and URL for that handler. Setting Progress shows the bar and the screen the
 * first time it is used.
 */
using System;
using System.Text;
using UnityEngine;


public class InitFrame : MonoBehaviour
{
	public void Init()
	{
		this.mGo.SetActive(false);
		this.sd_progress.gameObject.SetActive(false);
		this.btn_ok.onClick += delegate(GameObject go)
		{
			switch (this.mType)
			{
			case InitFrame.EventType.ERROR:
				break;
			case InitFrame.EventType.VERSION:
                if (!string.IsNullOrEmpty(this.mUrl))
				{
                    Application.OpenURL(this.mUrl);
				}
				break;
			default:
				break;
			}
			Application.Quit();
		};
	}

    private InitFrame.EventType mType;
	public float Progress
	{
		get
		{
			return this.sd_progress.value;
		}
		set
		{
			if (!this.sd_progress.gameObject.activeSelf)
			{
				this.sd_progress.gameObject.SetActive(true);
				// The tip is read only when the bar first becomes visible, from the PlayerPrefs
				// key GameTip.
				this.lb_Tip.text = PlayerPrefs.GetString("GameTip", string.Empty);
			}
            if (!gameObject.activeSelf)
			{
                gameObject.SetActive(true);
			}
			this.sd_progress.value = value;
			// The value is truncated, not rounded: 0.456 gives (int)45.6 = 45, which shows as
			// "45%".
			this.lb_progress.text = ((int)(value * 100f)).ToString() + "%";
		}
	}

	public void ShowMessage(string title, string text, InitFrame.EventType type, string url)
	{
		this.mType = type;
		this.mUrl = url;
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		this.mGo.SetActive(true);
		this.lb_Title.text = title;
		this.lb_content.text = text;
	}

	public GameObject mGo;

	public UILabel lb_Title;

	public UILabel lb_content;

	public UIEventListener btn_ok;

	public UISlider sd_progress;

	public UILabel lb_progress;

	public UILabel lb_FileName;

	public UILabel lb_Update;

	public UILabel lb_Tip;

	private string mUrl;

	public enum EventType
	{
		ERROR,
		VERSION
	}
}
