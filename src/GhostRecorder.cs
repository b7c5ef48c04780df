/*
 * Records the player's position, scale, sprites and colors at a fixed interval and replays the
 * previous run as a half-transparent ghost when the same level loads again. Two static Buffer
 * instances outlive the recorder: Record fills next while Playback drains previous from the front.
 * OnDestroy swaps them, so the run just recorded becomes the one replayed by the next recorder's
 * Init. Because Playback removes each sample it shows, a stored run is replayed at most once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GhostRecorder : MonoBehaviour
{
    private class Buffer
    {
        /// <summary>
        /// Static, so both buffers are shared by every GhostRecorder and kept when the recorder is
        /// destroyed.
        /// </summary>
        public static Buffer previous = new Buffer();
        public static Buffer next = new Buffer();

        /// <summary>
        /// Any samples still unplayed in previous are dropped here.
        /// </summary>
        public static void Swap()
        {
            previous = next;
            next = new Buffer();
        }

        /// <summary>
        /// Parallel lists: index k in each list is the same sample, and Playback reads all four at
        /// index 0 together.
        /// </summary>
        public List<Vector3> positions = new List<Vector3>();
        public List<Vector3> scales = new List<Vector3>();
        public List<Sprite[]> sprites = new List<Sprite[]>();
        public List<Color[]> colors = new List<Color[]>();
        public string levelName = string.Empty;
    }

    /// <summary>
    /// At the default 0.25 s interval, 10000 samples cover 2500 seconds of play.
    /// </summary>
    private const int MAX_BUFFER_SIZE = 10000;

    [SerializeField]
    private SpriteRenderer[] playerRenderers;

    [SerializeField]
    private SpriteRenderer[] ghostRenderers;

    [SerializeField]
    private Transform playerTransform;

    [SerializeField]
    private Transform ghostTransform;

    [SerializeField]
    private float recordInterval = 0.25f;

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        StopAllCoroutines();

        // The ghost only appears if the stored run has samples and was recorded in the level now
        // loaded.
        if (Buffer.previous.positions.Count > 0 && Buffer.previous.levelName == SceneNavigator.LoadedLevelName)
        {
            StartCoroutine(Playback());
            ghostTransform.gameObject.SetActive(true);
        }
        else
        {
            ghostTransform.gameObject.SetActive(false);
        }

        // Recording always starts, whether or not a ghost is playing.
        StartCoroutine(Record());
    }

    private void OnDestroy()
    {
        Buffer.Swap();
    }

    private IEnumerator Playback()
    {
        while (Buffer.previous.positions.Count > 0)
        {
            ghostTransform.position = Buffer.previous.positions[0];
            ghostTransform.localScale = Buffer.previous.scales[0];
            Sprite[] sprites = Buffer.previous.sprites[0];
            Color[] colors = Buffer.previous.colors[0];

            // The loop runs over the recorded sprite count, so ghostRenderers needs at least as
            // many entries as playerRenderers had.
            for (int i = 0; i < sprites.Length; ++i)
            {
                ghostRenderers[i].sprite = sprites[i];
                ghostRenderers[i].color = colors[i];
            }

            Buffer.previous.sprites.RemoveAt(0);
            Buffer.previous.positions.RemoveAt(0);
            Buffer.previous.scales.RemoveAt(0);
            Buffer.previous.colors.RemoveAt(0);

            yield return new WaitForSeconds(recordInterval);
        }

        ghostTransform.gameObject.SetActive(false);
    }

    private IEnumerator Record()
    {
        Buffer.next.levelName = SceneNavigator.LoadedLevelName;

        while (Buffer.next.positions.Count < MAX_BUFFER_SIZE)
        {
            Buffer.next.positions.Add(playerTransform.position);
            Buffer.next.scales.Add(playerTransform.localScale);

            Sprite[] sprites = new Sprite[playerRenderers.Length];
            Color[] colors = new Color[playerRenderers.Length];

            for (int i = 0; i < sprites.Length; ++i)
            {
                sprites[i] = playerRenderers[i].sprite;
                colors[i] = playerRenderers[i].color;
                // Color is a struct, so this changes only the copy in the array, not the player's
                // renderer.
                colors[i].a = 0.5f;
            }

            Buffer.next.sprites.Add(sprites);
            Buffer.next.colors.Add(colors);

            yield return new WaitForSeconds(recordInterval);
        }

        // Past the cap the coroutine ends and no more samples are added for this run.
        Debug.Log("Reached max ghost buffer size.");
    }
}
