/*
 * Creates _count Parallax elements at startup, each parented to this object with a random Strength
 * between _min and _max. Strength then sets placement, size and tint: stronger elements occupy a
 * smaller area near the local origin, shrink from 4x toward 0.1x and get a lighter grey.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class ParallaxBackGenerator : MonoBehaviour
{
    [SerializeField]
    private Parallax _paralaxElementPrefab;

    [SerializeField]
    private Vector2 _zone = new Vector2(10, 10);

    [SerializeField, Range(0, 1)]
    private float _zoneCoeff = 0.2f;

    [SerializeField] private float _zCoeff = 10;

    [SerializeField, Range(0, 1)]
    private float _min = 0.5f;
    [SerializeField, Range(0, 1)]
    private float _max = 0.9f;

    [SerializeField]
    private int _count = 100;//количество


    private void Awake()
    {
        for (int i = 0; i < _count; i++)
        {
            var parallaxObj = Instantiate(_paralaxElementPrefab);
            parallaxObj.Strength = Random.Range(_min, _max);
            parallaxObj.ZCoeff = _zCoeff;

            parallaxObj.transform.parent = transform;
            // Strength 0 spreads elements over the full zone and Strength 1 over the zone times
            // _zoneCoeff; with the defaults, Strength 0.5 multiplies positions by 0.6.
            parallaxObj.transform.localPosition = new Vector3(Random.Range(0f, _zone.x), Random.Range(0f, _zone.y)) * Mathf.Lerp(1, _zoneCoeff, parallaxObj.Strength);
            parallaxObj.transform.localScale *= Mathf.Lerp(4f, 0.1f, parallaxObj.Strength);

            var spriteRenderer = parallaxObj.GetComponent<SpriteRenderer>();

            // Elements without a SpriteRenderer keep their prefab colour.
            if (spriteRenderer == null)
                continue;

            spriteRenderer.color = Color.Lerp(new Color(0.4f, 0.4f, 0.4f), new Color(0.8f, 0.8f, 0.8f), parallaxObj.Strength);
        }
    }


    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;

        // Draws the full zone and the shrunken zone, both anchored at this object's position.
        Gizmos.DrawWireCube(transform.position + (Vector3)_zone * 0.5f, _zone);
        Gizmos.DrawWireCube(transform.position + ((Vector3)_zone * _zoneCoeff) * 0.5f, _zone*_zoneCoeff);
    }
}
