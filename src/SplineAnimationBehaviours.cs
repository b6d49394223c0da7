using UnityEngine;

/// <summary>
/// A Component for animating a Gameobject along a Spline.
/// 
/// If you want to animate an object along a spline, this is the easiest and most efficient way to do it with this solution.
/// </summary>
[AddComponentMenu("SuperSplines/Animation/Regular Animator")]
public class SplineAnimator : MonoBehaviour {
  /// <summary>
  /// The spline to animate on.
  /// </summary>
  public Spline spline;

  /// <summary>
  /// Offset on the spline from where the animation takes place.
  /// Note that this is relative to the current offset and expects a value from 0 to 1 like most things on splines are.
  /// </summary>
  public float offSet;
  
  /// <summary>
  /// This value is internally used to determine how far the animation has progressed.
  /// Note that this is not the offset from the spline.
  /// </summary>
  public float passedTime;
  
  /// <summary>
  /// This determines how to deal with the spline once the offset (after adding passed time) exceeds the height of the spline.
  /// Looping types like "Reset", "Repeat" and so on loop the value continually like a modulo operator.
  /// </summary>
  public WrapMode wrapMode = WrapMode.Once;
  
  /// <summary>
  /// This value determines how fast the wrap mode is progressing.
  /// </summary>
  public float speed = 1.0f;
  
  /// <summary>
  /// passedTime grows without bound; only its sum with offSet is wrapped. At speed 1 the object
  /// crosses the 0..1 range in one second. For example, offSet 0.25 and passedTime 1.5 give 1.75:
  /// Loop gives 0.75, PingPong gives 0.25 and Once gives 1.
  /// </summary>
  private void Update() {
    passedTime += Time.deltaTime * speed;
    float eval = WrapValue(passedTime + offSet, 0, 1, wrapMode);
    transform.position = spline.GetPositionOnSpline(eval);
    transform.rotation = spline.GetOrientationOnSpline(eval);
  }

  //this method wraps spline values that may have exceeds the normal bounds when added in various ways
  private float WrapValue(float v, float start, float end, WrapMode wMode) {
    // Maps v into start..end. Once and ClampForever stop at the ends, Default and Loop wrap like a
    // modulo, and PingPong bounces back and forth. Any other mode returns v unchanged, which may
    // lie outside start..end.
    switch (wMode)  {
      case WrapMode.Once:
      case WrapMode.ClampForever:
        return Mathf.Clamp(v, start, end);
      case WrapMode.Default:
      case WrapMode.Loop:
        return Mathf.Repeat(v, end - start) + start;
      case WrapMode.PingPong:
        return Mathf.PingPong(v, end - start) + start;
      default:
        return v;
    }
  }
}

//Simple Spline Animation Behaviour
/// <summary>
/// A Component for animating a Gameobject along a Spline.
/// 
/// If you want to animate an object along a spline, this is the easiest and most efficient way to do it with this solution.
/// </summary>
[AddComponentMenu("SuperSplines/Animation/Closest Point Animator")]
public class SplineAnimatorClosestPoint : MonoBehaviour {
  /// <summary>
  /// Spline to animate upon.
  /// </summary>
  public Spline spline;

  /// <summary>
  /// The Target from which the spline animator calculates the nearest point to.
  /// This has usually to be a Transform, since the animator doesn't know where it's target point is otherwise.
  /// </summary>
  public Transform target;

  /// <summary>
  /// A Spline Animator will look for the next point that is nearest to the target and sets itself on that position on the spline.
  /// The offset in this field is added to that value. It has to be between zero and one.
  /// </summary>
  public float offset;

  /// <summary>
  /// This determines how to deal with the spline once the offset exceeds the height of the spline.
  /// Looping types like "Reset", "Repeat" and so on loop the value continually like a modulo operator.
  /// </summary>
  public WrapMode wMode = WrapMode.Once;

  /// <summary>
  /// Define the maximum amount of iterations for calculating the closest point to the target.
  /// This long and that each iteration decreases the area a little to see whether there is a point on the spline closer to the target than the previous one.
  /// </summary>
  public int iterations = 5;

  /// <summary>
  /// Calculating the closest point on the spline is an iterative process that takes the furthest distance to the target as starting point.
  /// These details define how high of an accuracy (in relation to the target point) is desired.
  /// If the spline animator gets closer to the target than this value, it stops the calculations to save performance.
  /// </summary>
  public float diff = 0.5f;

  //We do the animation in update so that we can easily make multiple of the same object switch simply by updating our target.
  //Because of this, however, it will probably not work well with a yield function since those are called in the Start Queue, after the first update call.
  private void Update() {
    // Without a target or a spline the object stays where it is.
    if (target == null || spline == null) { return; }
    // The closest point is searched over the whole 0..1 range and offset is added afterwards. With
    // Once, a closest point of 0.9 plus an offset of 0.2 clamps to the end at 1.
    float pointForTrans = WrapValue(spline.GetClosestPointParam(target.position, iterations, 0, 1, 0.01f) + offset, 0, 1, wMode);
    transform.position = spline.GetPositionOnSpline(pointForTrans);
    transform.rotation = spline.GetOrientationOnSpline(pointForTrans);
  }


  //this method wraps spline values that may have exceeds the normal bounds when added in various ways
  private float WrapValue(float v, float start, float end, WrapMode wMode) {
    switch (wMode) {
      case WrapMode.Once:
      case WrapMode.ClampForever: 
        return Mathf.Clamp(v, start, end);             
      case WrapMode.Default:
      case WrapMode.Loop: 
        return Mathf.Repeat(v, end - start) + start;   
      case WrapMode.PingPong: 
        return Mathf.PingPong(v, end - start) + start; 
      default:                
        return v;
    }
  }
}


//Simple Spline Animation Behaviour
/// <summary>
/// This is a demo component for a spline animator that also changes the animated objects color depending on it's current position on the spline.
/// It is called custom value since it uses the spline's internal Z value as color value.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[AddComponentMenu("")]
public class SplineAnimatorCustomValue : MonoBehaviour  {
  /// <summary>
  /// Spline to animate along.
  /// </summary>
  public Spline spline;
  /// <summary>
  /// Offset to animation start.
  /// Note that this reacts to the wrap mode, which means that if it is set to loop and the wrap overstretches it, the offset will loop as well.
  /// </summary>
  public float offSet;

  /// <summary>
  /// Save value of how far the animation has already progressed.
  /// </summary>
  public float passedTime;

  /// <summary>
  /// This automatically sets the wrap mode of the spline when the time is added up to the point where it would normally exceed the parameterized values of the spline.
  /// With the wrap-mode, you can influence what to do when that happens, as there are a lot of options to choose from, from "Loop", whilch continually loops the animation back to the start
  /// to "Once", which stops animating when the object reaches the end of the spline, to more complex behavioural settings.
  /// </summary>
  public WrapMode wrapMode = WrapMode.Once;
  
  /// <summary>
  /// Speed of the animation.
  /// </summary>
  public float speed = 1.0f;

  //General update of the object
  private void Update() {
    passedTime += Time.deltaTime * speed;
    float eval = WrapValue(passedTime + offSet, 0, 1, wrapMode);
    // Read at the same wrapped parameter as the position, so colour and place stay in step.
    float zEval = spline.GetCustomValueOnSpline(eval);
    transform.position = spline.GetPositionOnSpline(eval);
    transform.rotation = spline.GetOrientationOnSpline(eval);
    // Linear blend: zEval 0 gives red, 1 gives blue and 0.5 gives (0.5, 0, 0.5). Alpha stays 1
    // because both colours are opaque.
    renderer.material.color = Color.red * (1 - zEval) + Color.blue * zEval;
  }

  //this method wraps spline values that may have exceeds the normal bounds when added in various ways
  private float WrapValue(float v, float start, float end, WrapMode wMode) {
    switch (wMode) { 
      case WrapMode.Once:
      case WrapMode.ClampForever:
        return Mathf.Clamp(v, start, end);
      case WrapMode.Default:
      case WrapMode.Loop: 
        return Mathf.Repeat(v, end - start) + start;
      case WrapMode.PingPong: 
        return Mathf.PingPong(v, end - start) + start;
      default: 
        return v;      
    }
  }
}


//Gravity based spline animation.
/// <summary>
/// This component will make a rigidbody act as if the spline was of the same attractive power as a mass of the same size as the object the spline is attached to.
/// This requires a rigidbody component on the object this script is attached to which this script can manipulate its forces and velocity from.
/// If available, it will also orientate the rigidbody to the slope the spline has at its point.
/// 
/// The algorithm looks at the closes spline point the rigidbody is nearest to and accelerates it just like it would be be acceleration towards a large object
/// if gravity constant is set to 6.67e-11. Setting it higher multiplies the gravity on the objects and accelerates it more.
/// </summary>
[AddComponentMenu("SuperSplines/Animation/Gravity Animator")]
public class SplineGravitySimulator : MonoBehaviour {
  /// <summary>
  /// Spline to Animate along.
  /// </summary>
  public Spline spline;

  /// <summary>
  /// This property determines the force with which the spline attracts the object.
  /// Higher numbers result in faster attraction, but as always with simplified mechanics, setting this too high can lead to havoc.
  /// If set to the standard gravity constant (6.67e-11), the spline will simulate gravity as if it had the same mass as the object it is attached to.
  /// </summary>
  public float gravityConstant = 9.81f;

  /// <summary>
  /// Off all parameterized points, how many should the closest point simulated object fly to.
  /// There are multiple iterations since we have to start somewhere and get a continually closer estimation after each step.
  /// </summary>
  public int iterations = 5;

  /// <summary>
  /// Built-in gravity is turned off so the spline's pull is the only attraction.
  /// </summary>
  private void Start() {
    rigidbody.useGravity = false;
  }

  //Due to the nature of forces, this is the heart of our algorithm
  private void FixedUpdate() {
    // dir times |dir|^-3 keeps the direction and scales it by 1/|dir|^2, an inverse-square pull:
    // at distance 2 the force is gravityConstant * mass / 4. Multiplying by mass makes the
    // acceleration the same for any mass, since AddForce divides by it. This runs in FixedUpdate
    // so the force is applied once per physics step.
    if (rigidbody == null || spline == null) { return;  }
    //Determine Closest Point and distance
    Vector3 dir = spline.GetPositionOnSpline(spline.GetClosestPointParam(rigidbody.position, iterations, 0, 1, 0.01f)) - rigidbody.position;
    //Gravity Equation          
    Vector3 force = dir * Mathf.Pow(dir.magnitude, -3) * gravityConstant * rigidbody.mass;
    //Add Forces
    rigidbody.AddForce(force);
  }
}
