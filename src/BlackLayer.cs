/*
 * Dims the scene with a sprite that fades in and out, and moves chosen objects toward negative z
 * past it. AddObjectsOverLayer records each object's position and shifts every object by the
 * largest z distance between any of them and the layer, plus 10. The new z is clamped at
 * -_limitDistance, and RestoreObjects puts back each recorded z. ShowLayerCoroutine and
 * HideLayerCoroutine fade the alpha over FadeDuration, and callers can yield on them to wait for
 * the fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

[RequireComponent(typeof(tk2dSprite))]
[RequireComponent(typeof(Renderer))]
public class BlackLayer : MonoBehaviour {


    private const float _delta = 10.0f;

    [SerializeField]
    private float _limitDistance = 5000.0f;

    private float _fadeDuration = 0.5f;
    private float _maxAlpha = 0.75f;

    private List<GameObject> _objectsOverLayer;
    private List<Vector3> _objectOriginalDepths;

    private tk2dSprite _sprite;


    public float FadeDuration {
        get { return _fadeDuration; }
        set{ _fadeDuration = value;}
    }
    public float MaxAlpha {
        get { return _maxAlpha; }
        set { _maxAlpha = value; }
    }

    void Awake () {

        // The layer stays hidden until ShowLayerCoroutine, which also sets the starting alpha.
        gameObject.renderer.enabled = false;
        _sprite = GetComponent<tk2dSprite>();

    }

    public void AddObjectsOverLayer(List<GameObject> objects){

        _objectsOverLayer = objects;
        _objectOriginalDepths = new List<Vector3>();

        // Example: layer at z 0, objects at z 5 and -3: maxDistance is 5, depth is 15, so the
        // objects move to z -10 and -18.
        float maxDistance = 0;
        float distance = 0;
        Vector3 auxPosition;
        for(int i=0; i<_objectsOverLayer.Count; i++){

            //guardamos la posición original de todos los objetos
            auxPosition = _objectsOverLayer[i].transform.position;
            _objectOriginalDepths.Add(auxPosition);

            //calculamos la distancia máxima con respecto al layer 
            distance = Mathf.Abs(auxPosition.z - gameObject.transform.position.z);
            if(distance > maxDistance){
                maxDistance = distance;
            }
        }

        for(int i=0; i<_objectsOverLayer.Count; i++){
            float depth = maxDistance + _delta;
            // Every object moves by the same depth, so their relative z order is kept.
            _objectsOverLayer[i].transform.position = _objectOriginalDepths[i] - new Vector3(0.0f, 0.0f, depth);
            
            //control para que cuando los objetos se retraen mucho, no dan la vuelta y destruyen la generacion del grafico.
            if(_objectsOverLayer[i].transform.position.z < - _limitDistance){
                _objectsOverLayer[i].transform.position = new Vector3(_objectsOverLayer[i].transform.position.x, _objectsOverLayer[i].transform.position.y, -_limitDistance);
            }
        }
    }

    public void RestoreObjects(){
        if(_objectsOverLayer != null){
            for(int i=0; i<_objectsOverLayer.Count; i++){
                // Only z is restored, so x and y moves made since AddObjectsOverLayer are kept;
                // this does nothing if AddObjectsOverLayer was never called.
                _objectsOverLayer[i].transform.position = new Vector3(_objectsOverLayer[i].transform.position.x, _objectsOverLayer[i].transform.position.y, _objectOriginalDepths[i].z);
            }
        }
    }

    public IEnumerator ShowLayerCoroutine(){

        gameObject.renderer.enabled = true;

        //seteamos inicialmente el alpha a 0
        _sprite.Alpha = 0;

        //iniciamos la animación del fade
        Sequence fadeSequence = new Sequence( new SequenceParms().Loops(1, LoopType.Yoyo) );
        // With a single loop the sequence plays once, from alpha 0 up to MaxAlpha.
        fadeSequence.Append( HOTween.To( _sprite, _fadeDuration, new TweenParms().Prop("Alpha", _maxAlpha).Ease(EaseType.Linear) ) );
        fadeSequence.Play();

        // Resumes only after the sequence completes, so callers yielding on this wait out the
        // fade.
        yield return StartCoroutine(fadeSequence.WaitForCompletion());
    }

    public IEnumerator HideLayerCoroutine(){
        
        //animación del layer y del resto de objetos al ocultarse
        Sequence fadeSequence = new Sequence( new SequenceParms().Loops(1, LoopType.Yoyo) );
        // Fades from whatever the current alpha is down to 0.
        fadeSequence.Append( HOTween.To( _sprite, _fadeDuration, new TweenParms().Prop("Alpha", 0).Ease(EaseType.Linear) ) );
        fadeSequence.Play();

        yield return StartCoroutine(fadeSequence.WaitForCompletion());
        // The renderer is switched off only after the fade has finished.
        gameObject.renderer.enabled = false;
    }
}
