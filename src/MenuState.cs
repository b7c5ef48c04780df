/*
 * Base class for a menu screen driven by a controller through OnEnter, OnExit, OnFocusEnter,
 * OnFocusExit and OnUpdate. Showing and hiding toggle the root panel, while focus toggles
 * interactivity on the optional canvas group and input event group. While entered, the state
 * listens for input device changes, selecting firstSelected for a gamepad and clearing the
 * selection for other devices. OnEnter and OnExit must be called in pairs, because they add and
 * remove that handler.
 */
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.EventSystems;

//NOTE that it is the responsibility of the MenuController to
//call OnUpdate appropriately - which will be on unscaled time
public abstract class MenuState : MonoBehaviour
{
	[Header( "General" )]
	[SerializeField] private string id;
	[SerializeField] private MenuStackFlags stackFlags;
	[SerializeField] private GameObject rootPanel;
	[SerializeField] private CanvasGroup canvasGroup;
	[SerializeField] private InputEventGroup inputEventGroup;

	[Header( "Navigation" )]
	[SerializeField] private GameObject firstSelected;

	public string ID { get { return id; } protected set { id = value; } }
	public bool HasFocus { get; protected set; }
	public bool IsHidden { get; protected set; }
	public MenuStackFlags StackFlags { get { return stackFlags; } }
	protected GameObject FirstSelected { get { return firstSelected; } }

	/// <summary>
	/// Starts hidden but focused, so the first OnEnter selects firstSelected for a gamepad without
	/// needing an OnFocusEnter call.
	/// </summary>
	protected virtual void Awake()
	{
		rootPanel.SetActive( false );
		if( canvasGroup != null )
		{
			canvasGroup.interactable = true;
		}
		if( inputEventGroup != null )
		{
			inputEventGroup.ReceiveInput = true;
		}
		HasFocus = true;
		IsHidden = true;
	}

	/// <summary>
	/// Overrides should call this base method, or the device-change handler is never added and
	/// OnExit removes nothing.
	/// </summary>
	public virtual void OnEnter()
	{
		OnShow();
		SetSelectedGameObject( GamepadAdapter.inputDevice );

		GamepadAdapter.Instance.InputDeviceChanged += SetSelectedGameObject;
	}

	public virtual void OnExit()
	{
		OnHide();

		GamepadAdapter.Instance.InputDeviceChanged -= SetSelectedGameObject;
	}

	public virtual void OnFocusEnter()
	{
		if( canvasGroup != null )
		{
			canvasGroup.interactable = true;
		}
		if( inputEventGroup != null )
		{
			inputEventGroup.ReceiveInput = true;
		}
		HasFocus = true;

		SetSelectedGameObject( GamepadAdapter.inputDevice );
	}

	/// <summary>
	/// Losing focus also makes SetSelectedGameObject return early, so device changes while another
	/// menu is on top leave the selection alone.
	/// </summary>
	public virtual void OnFocusExit()
	{
		if( canvasGroup != null )
		{
			canvasGroup.interactable = false;
		}
		if( inputEventGroup != null )
		{
			inputEventGroup.ReceiveInput = false;
		}
		HasFocus = false;
	}

	public virtual void OnShow()
	{
		rootPanel.SetActive( true );
		IsHidden = false;
	}

	public virtual void OnHide()
	{
		rootPanel.SetActive( false );
		IsHidden = true;
	}

	public virtual void OnUpdate()
	{

	}

	/// <summary>
	/// Does nothing without focus. For a gamepad it selects firstSelected; for any other device it
	/// clears the selection, so pointer users see no highlighted control.
	/// </summary>
	protected virtual void SetSelectedGameObject( InputDevice inputDevice )
	{
		if( !HasFocus )
			return;

		if( inputDevice == InputDevice.Gamepad )
		{
			EventSystem.current.SetSelectedGameObject( firstSelected );
		}
		else
		{
			EventSystem.current.SetSelectedGameObject( null );
		}
	}
}
