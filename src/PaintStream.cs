/*
 * A paint stream built from a chain of segments, whose length is measured in segments. Segment i
 * is full once the size reaches i + 1, and a fractional size partly fills the next segment. The
 * state runs Closed → Opening (Open starts the animator) → Opened (OnPaintStreamOpened) → Closing
 * (CloseInternal) → Closed (OnPaintStreamClosed). While the stream is Opened, each frame linecasts
 * along its full length and shortens the target size at any hit. The fill then eases toward that
 * target, the segments are updated, and the tip is moved to the stream's end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PaintStream : InteractableObject
{
  public enum State { Closed, Opening, Opened, Closing }

  [Header("Stream Settings")]
  [SerializeField] private float streamSize = 0.0f; 
  [SerializeField] private float streamSpeed = 0.0f;
  [SerializeField] private LayerMask collisionMask = 0;

  [Header("References")]
  [SerializeField] private Animator animator = null;
  [SerializeField] private SpriteRenderer nozzle = null;
  [SerializeField] private SpriteRenderer streamTip = null;
  [SerializeField] private Transform raycastStart = null;
  [SerializeField] private Transform raycastEnd = null;
  [SerializeField] private PaintStreamSegment[] segments = null;

  private Vector3 startTipPosition = Vector3.zero;
  private State currentState = State.Closed;
  private float targetStreamSize = 0.0f;
  private float currentStreamSize = 0.0f;

  public State CurrentState => currentState;

  [Header("Other")]
  [SerializeField] private bool openOnStart = true;

  [ContextMenu("Open")]
  public void Open()
  {
    // Only a closed stream can open. The tip goes back to its start and the target returns to the
    // full streamSize.
    if(Application.isPlaying && currentState == State.Closed)
    {
      streamTip.transform.localPosition = startTipPosition;
      targetStreamSize = streamSize;
      animator.SetBool("Open", true);
      currentState = State.Opening;
    }
  }

  [ContextMenu("Close")]
  public void Close()
  {
    // Only a fully opened stream can close, so calling this during Opening or Closing does
    // nothing.
    if(Application.isPlaying && currentState == State.Opened)
    {        
      StartCoroutine(CloseInternal());
    }
  }

  protected override void OnInteract()
  {
    if(currentState == State.Opened)
      Close();
  }

  protected override void OnColorChanged()
  {
    // Applies the current attack color to the tip and nozzle sprites and passes it to every
    // segment.
    streamTip.color = ColorUtils.AttackColorToColor(CurrentAttackColor);
    nozzle.color = ColorUtils.AttackColorToColor(CurrentAttackColor);

    foreach(var seg in segments)
    {      
      if(seg != null)
        seg.AttackColor = CurrentAttackColor;
    }
  }

  private IEnumerator CloseInternal()
  {
    currentState = State.Closing;
    // Retracts to exactly one full segment. Update keeps moving the fill while Closing, and the
    // loop below waits until it arrives.
    targetStreamSize = 1.0f;

    while(!Mathf.Approximately(currentStreamSize, targetStreamSize))
    {
      yield return null;
    }

    // At size 1, segment 0 still counts as full and would keep dealing damage, so it is switched
    // off here by hand.
    segments[0].SetDamageEnabled(false);

    animator.SetBool("Open", false);

    ResetColor();
  }

  private void Start()
  {
    startTipPosition = streamTip.transform.localPosition;
    targetStreamSize = streamSize;
    // Starts at half a segment. OnPaintStreamOpened also resets to this value.
    currentStreamSize = 0.5f;
    currentState = State.Closed;

    OnColorChanged();

    foreach(var seg in segments)
    {      
      if(seg != null)
        seg.Hide();
    }

    if(openOnStart)
      Open();
  }

  protected override void Update()
  {
    base.Update();

    // The && binds tighter than ||. An opened stream updates every frame, while a closing one
    // updates only until it reaches its target.
    if(currentState == State.Opened || currentState == State.Closing && !Mathf.Approximately(currentStreamSize, targetStreamSize))
    {
      if(currentState == State.Opened)
        HandleStreamCollision();

      UpdateSegmentFill();
      UpdateStreamTipPosition();
    }
  }

  private void HandleStreamCollision()
  {   
    // Converts the tip position for the full stream from the tip parent's local space to world
    // space, so the linecast covers the whole possible length.
    Vector3 end = streamTip.transform.parent.TransformPoint(GetStreamTipPosition(streamSize));
    var line = Physics2D.Linecast(raycastStart.position, end, collisionMask);

    if(line && line.collider.gameObject != streamTip.gameObject)
    {      
      float linePercent = Vector3.Distance(line.point, raycastStart.position) / Vector3.Distance(end, raycastStart.position);
      // linePercent is the fraction of the line before the hit, and a further 10% of the blocked
      // remainder is taken off. For example, streamSize 4 with a hit halfway gives 4 · (0.5 −
      // 0.05) = 1.8.
      targetStreamSize = streamSize * (linePercent - (1.0f - linePercent) * 0.1f); // add extra to help stream close faster
      // Shrinking happens at once so the stream never overlaps the obstacle, while growing back is
      // gradual through MoveTowards.
      currentStreamSize = Mathf.Min(currentStreamSize, targetStreamSize);
    }
    else
      targetStreamSize = streamSize;
  }

  private void UpdateSegmentFill()
  {    
    // Moves at most streamSpeed · deltaTime segments per frame toward the target.
    currentStreamSize = Mathf.MoveTowards(currentStreamSize, targetStreamSize, streamSpeed * Time.deltaTime);

    for(int i = 0; i < segments.Length; ++i)
    {
      // Example with a size of 2.3 and four segments. Segments 0 and 1 are shown with fills 2.3
      // and 1.3 and deal damage. Segment 2 is shown with fill 0.3 and no damage, and segment 3 is
      // hidden.
      if(i < currentStreamSize)
      {
        segments[i].Show();
        segments[i].FillAmount = currentStreamSize - i;
        segments[i].SetDamageEnabled(currentStreamSize - i >= 1);
      }
      else
      {
        segments[i].SetDamageEnabled(false);
        segments[i].Hide();
      }
    }
  }

  private void UpdateStreamTipPosition()
  {    
    streamTip.transform.localPosition = GetStreamTipPosition(currentStreamSize);    
  }

  private Vector3 GetStreamTipPosition(float streamSize)
  {
    Vector3 newTipPosition = startTipPosition;

    for(int i = 0; i < segments.Length; ++i)
    {
      // Full segments add their whole length and Offset, and a partly filled segment adds its
      // share. A size of 1.5 adds all of segment 0 and half of segment 1.
      var segmentFill = Mathf.Clamp01(streamSize - i);
      newTipPosition += Vector3.right * segmentFill * segments[i].Length;
      newTipPosition += Vector3.up * segmentFill * segments[i].Offset;    
    }

    return newTipPosition;
  }

  private void OnPaintStreamOpened()
  {
    currentState = State.Opened;

    currentStreamSize = 0.5f;
    UpdateSegmentFill();
    UpdateStreamTipPosition();
  }

  private void OnPaintStreamClosed()
  {
    currentState = State.Closed;

    foreach(var seg in segments)
    {      
      if(seg != null)
        seg.Hide();
    }
  }
}
