/*
 * Turns pointer presses on an arrow into paired touch-down and touch-up UnityEvents, with
 * isTouchDown ensuring one touch-up per press. Disabling the component raises touch-up even when
 * nothing is held.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class DirectionalArrow : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	public enum Direction
	{
		Left,
		Right
	}

	[SerializeField] private Canvas canvas;
	[SerializeField] private Direction direction;
	[SerializeField] private UnityEvent onTouchDown;
	[SerializeField] private UnityEvent onTouchUp;

	private bool isTouchDown;

	public void OnPointerDown( PointerEventData eventData )
	{
		isTouchDown = true;
		onTouchDown.Invoke();
	}

	/// <summary>
	/// Sliding off counts as a release, so the later pointer-up finds isTouchDown false and does
	/// nothing.
	/// </summary>
	public void OnPointerExit( PointerEventData eventData )
	{
		if( isTouchDown )
		{
			isTouchDown = false;
			onTouchUp.Invoke();
		}
	}

	public void OnPointerUp( PointerEventData eventData )
	{
		if( isTouchDown )
		{
			isTouchDown = false;
			onTouchUp.Invoke();
		}
	}

	protected override void Awake()
	{
		base.Awake();
		isTouchDown = false;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		isTouchDown = false;
		onTouchUp.Invoke();
	}
}
