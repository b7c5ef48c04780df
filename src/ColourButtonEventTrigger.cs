/*
 * Forwards pointer down, up, enter and exit on a colour button to a UIControls instance, passing
 * itself so the handler can read its ColorCode. It also tests whether a pointer left the button
 * past its top edge, using the RectTransform cached in Awake, so that test needs Awake to have
 * run.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class ColourButtonEventTrigger : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
{
	[FormerlySerializedAs( "uiManager" )]
	[SerializeField] private UIControls uiControls;

	[SerializeField] private Canvas canvas;
	[SerializeField] private int colorCode;

	private RectTransform rectTransform;

	public int ColorCode
	{
		get { return colorCode; }
	}

	public void OnPointerDown( PointerEventData eventData )
	{
		uiControls.OnColorButtonDown( this, eventData );
	}

	public void OnPointerUp( PointerEventData eventData )
	{
		uiControls.OnColorButtonUp( this, eventData );
	}

	public void OnPointerExit( PointerEventData eventData )
	{
		uiControls.OnColorButtonExit( this, eventData );
	}

	public void OnPointerEnter( PointerEventData eventData )
	{
		uiControls.OnColorButtonEnter( this, eventData );
	}

	/// <summary>
	/// The local point is measured from the rect's pivot; with a bottom-left pivot on a rect 100
	/// wide and 40 tall, (50, 45) returns true, while (50, 35) and (120, 45) return false.
	/// </summary>
	public bool DidPointerExitThroughTheTop( PointerEventData eventData )
	{
		float width = rectTransform.rect.width;
		float height = rectTransform.rect.height;

		Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle( rectTransform, eventData.position, eventData.pressEventCamera, out localPoint );

		return localPoint.x >= 0 && localPoint.x <= width && localPoint.y > height;
	}

	protected override void Awake()
	{
		base.Awake();
		rectTransform = GetComponent<RectTransform>();
	}
}
