using UnityEngine;

public class TimeBasedItem : MonoBehaviour
{
	/// <summary>
	/// Seconds given by one watched video.
	/// </summary>
	public float duration = 300f;
	public float timeLeft;
	public UILabel timeLabel;

	public void OnVideoShown() {
		timeLeft = duration;
	}

	void Update ()
	{
		if(timeLeft > 0f) {
			timeLeft = Mathf.Max(timeLeft - Time.deltaTime, 0f);
			timeLabel.text = RewardedVideoController.SecondsToTime(timeLeft);
		}
	}
}
