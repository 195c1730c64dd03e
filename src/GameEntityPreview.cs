/*
 * Shows a card's preview on a SpriteRenderer. Animal cards play an animation set that is advanced
 * every frame; other cards show a static image named after the card with the suffix _1. Nothing is
 * drawn until SetData has run.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;

public class GameEntityPreview : MonoBehaviour
{
	private AnimationRepository animationRepositiory;

	private AnimationSetInstance animationSet;

	private ICard card;

	private ICardManager cardManager;

	private PreviewType previewType;

	private bool ready;

	private SpriteRenderer spriteRenderer;
	
	private IServiceLocator serviceLocator;
		
    public enum PreviewType
    {
        Animation,
        Image
    }

    /// <summary>
    /// Initialize does its lookups only once. SetData also calls it, because SetData can be called
    /// before Unity runs Start.
    /// </summary>
    private bool init = true;

    public void SetData(int cardId)
    {
		Initialize();

		card = cardManager.GetCard(cardId);

		previewType = card.type == CardType.Animal ? PreviewType.Animation : PreviewType.Image;

		if (previewType == PreviewType.Image)
		{
			if (animationRepositiory.HasImage(card.name + "_1"))
			{
				spriteRenderer.sprite = animationRepositiory.GetImage(card.name + "_1").Sprite;
			}
			else
			{
				Debug.LogWarning("Preview not found: " + card.name + "_1");
			}
		}
		else
		{
			animationSet = animationRepositiory.GetSetInstance(card.name);
		}

		ready = true;
    }

	private void Initialize()
	{
		if (init)
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
			serviceLocator = ServiceLocator.Instance;
			cardManager = serviceLocator.GetService<ICardManager>();
			animationRepositiory = serviceLocator.GetService<AnimationRepository>();

			init = false;
		}
	}

    private void OnDisable()
    {
        // Disabling stops the animation until SetData is called again, since nothing else sets
        // ready back to true.
        ready = false;
    }

    private void Start()
    {
		Initialize();
    }

    private void Update()
    {
         // previewType defaults to Animation, so the ready flag is what keeps Update idle before
         // SetData.
         if(previewType == PreviewType.Animation && ready)
		{
			animationSet.Advance(Time.deltaTime);
			spriteRenderer.sprite = animationSet.Sprite;
		}
    }
}
