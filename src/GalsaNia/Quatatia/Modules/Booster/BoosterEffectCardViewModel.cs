/*
 * A booster card view that finds its own alpha, transform and play tweens on awake, and reports
 * its card when its move tween ends.
 */
namespace GalsaNia.Quatatia.Modules.Booster
{
	public class BoosterEffectCardViewModel : BoosterCardViewModel
	{
		public TweenAlpha TweenAlpha { get; set; }
		public TweenTransform TweenPosition { get; set; }
		public UIPlayTween PlayTween { get; set; }

		public string OnTweenFinishedBubbleTarget;

		public override void OnAwake()
		{
			base.OnAwake();

			TweenAlpha = gameObject.GetComponent<TweenAlpha>();
			TweenPosition = gameObject.GetComponent<TweenTransform>();
			PlayTween = gameObject.GetComponent<UIPlayTween>();
		}

		public void OnTweenFinished()
		{
			// Needs a BoosterRedeemEffect on the parent object to receive the card.
			transform.parent.GetComponent<BoosterRedeemEffect>().OnBoosterCardMoveFinished(this.Card);
		}
	}
}
