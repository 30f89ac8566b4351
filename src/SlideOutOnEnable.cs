/// <summary>
/// On the first Update, starts a slide-out on the SlideAnimation after its slide-in, then on
/// completion fires OnTrigger and destroys the object.
/// </summary>
public class SlideOutOnEnable : OneShotAction
{
	public SlideAnimation SlideAnim;

	private void Start() { }

	private void Update()
	{
		if (SlideAnim == null && (SlideAnim = GetComponent<SlideAnimation>()) == null)
		{
			UnityEngine.Debug.LogWarning("No slide anim on object with SlideOutOnEnable");
		}
		else
			SlideAnim.StartSlideOut(true, onSlideAnimComplete);

		enabled = false;
	}

	private void onSlideAnimComplete(SlideAnimation sa)
	{
		OnTrigger();
		UnityEngine.Object.Destroy(gameObject);
	}
}
