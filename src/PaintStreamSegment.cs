/*
 * One segment of a paint stream, whose sprite shows the attack colour and a shader-driven fill
 * amount. Its damage trigger is toggled separately from Show and Hide.
 */
using UnityEngine;

public class PaintStreamSegment : MonoBehaviour {
	[SerializeField] private SpriteRenderer spriteRenderer;
	[SerializeField] private DamageTrigger damageTrigger;
	[SerializeField] private float length;
	[SerializeField] private float offset;
	private AttackColor attackColor;
	
	/// <summary>
	/// Setting the colour also tints the sprite, keeping the two in sync.
	/// </summary>
	public AttackColor  AttackColor { get { return attackColor; } set { attackColor = value; spriteRenderer.color = ColorUtils.AttackColorToColor (attackColor); } }
	/// <summary>
	/// Values outside 0 to 1 are clamped before being written, so setting 1.5 stores 1.
	/// </summary>
	public float  FillAmount    { get { return spriteRenderer.material.GetFloat ("_FillAmount"); } set { value = Mathf.Clamp01 (value); spriteRenderer.material.SetFloat ("_FillAmount", value); } }
	public float  Length        { get { return length; } }
	public float  Offset        { get { return offset; } }

	public void Show () { gameObject.SetActive (true);  }
	public void Hide () { gameObject.SetActive (false); }
	
	public void SetDamageEnabled (bool enabled) {
		damageTrigger.SetEnabled (enabled);
	}
}
