/*
 * Makes an object bob up and down forever. StartFloat first drifts it down by distance over half
 * of duration. The completion callback then starts a sequence that loops between distance above
 * and distance below the starting point. Start resets the values to 3 seconds and 80 units, so
 * SetParams only holds when called after Start. OnDestroy kills the loop.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class FloatingBehaviour : MonoBehaviour
{
    float duration;
    float distance;

    Sequence floating;

    public FloatingBehaviour() { }

    public void SetParams(float time, float dist)
    {
        duration = time;
        distance = dist;
    }

	public void Start () {

        //valores por defecto
        duration = 3.0f;
        distance = 80.0f;
	}
	
	public void StartFloat () {


        // Positions are relative to where the object is when StartFloat runs, so calling it again
        // mid-float recentres on the current position.
        Vector3 initialPos = gameObject.transform.localPosition;
        Vector3 upperPos   = new Vector3(initialPos.x, (initialPos.y + distance), initialPos.z);
        Vector3 bottomPos  = new Vector3(initialPos.x, (initialPos.y - distance), initialPos.z);

        //Tiempo de espera, antes de iniciar el flotar
        float waitTime = 0.5f;

        Sequence seq = new Sequence( new SequenceParms().OnComplete( doFloat ) );
        seq.Append( HOTween.To( gameObject.transform, (duration*waitTime), new TweenParms().Prop("localPosition", bottomPos).Ease(EaseType.Linear)) );
        
        // A loop count of -1 repeats forever; the sequence does not play until doFloat runs.
        floating = new Sequence( new SequenceParms().Loops(-1, LoopType.Yoyo));
        floating.Append( HOTween.To( gameObject.transform, duration, new TweenParms().Prop("localPosition", upperPos).Ease(EaseType.Linear)) );
        floating.Append( HOTween.To( gameObject.transform, duration, new TweenParms().Prop("localPosition", bottomPos).Ease(EaseType.Linear)) );

        seq.Play();

	}

    public void doFloat(){
        floating.Play();
    }

    void OnDestroy()
    {
        if (floating != null)
        {
            floating.Kill();
        }
    }
}
