using UnityEngine;

/// <summary>
/// Parallax of the battle map's background layers under the orthographic battle camera: each
/// layer follows the camera's horizontal move by its own rate (0 stays put with the map, 1 moves
/// with the camera).
/// </summary>
public class OrthoParallax : MonoBehaviour
{
    public static OrthoParallax instance;

    public Transform[] _layers = new Transform[0];
    // One rate a layer, same order as _layers.
    public float[] _parallaxRates = new float[0];

    private Transform _camTs;
    private float _camStartX;
    private float[] _layerStartX;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Takes the camera's and the layers' present places as the start; called once the map size
    /// is set.
    /// </summary>
    public void Init()
    {
        _camTs = CvsBattle.instance._camInGame.transform;
        _camStartX = _camTs.position.x;

        _layerStartX = new float[_layers.Length];
        for (int i = 0; i < _layers.Length; i++)
        {
            _layerStartX[i] = _layers[i].position.x;
        }
    }

    /// <summary>
    /// Moves every layer by its rate of the camera's move since Init.
    /// </summary>
    public void MapUpdate()
    {
        if (_camTs == null || _layerStartX == null)
            return;

        float camMoveX = _camTs.position.x - _camStartX;
        for (int i = 0; i < _layers.Length && i < _layerStartX.Length; i++)
        {
            float rate = i < _parallaxRates.Length ? _parallaxRates[i] : 0f;
            Vector3 pos = _layers[i].position;
            _layers[i].position = new Vector3(_layerStartX[i] + camMoveX * rate, pos.y, pos.z);
        }
    }
}
