/// <summary>
/// The current state of a gesture recognizer.
/// </summary>
public enum TKGestureRecognizerState
{
	/// <summary>
	/// The gesture recognizer is in a neutral state. This is the default state when the gesture recognizer object is created.
	/// </summary>
	Possible,
	/// <summary>
	/// The gesture is beginning. This state is only used by continuous gesture recognizers.
	/// </summary>
	Began,
	/// <summary>
	/// The gesture recognizer has failed to recognize a valid gesture.
	/// </summary>
	Failed,
	/// <summary>
	/// The gesture recognizer is tracking an ongoing multitouch sequence. This state is only used by continuous gesture recognizers.
	/// </summary>
	RecognizedAndStillRecognizing,
	/// <summary>
	/// The gesture recognizer has finished recognizing a command, either discrete or continuous.
	/// </summary>
	Recognized
}
