using System.Diagnostics;
using System.Threading;
using UnityEngine;

//Used to test performance between transform.localPosition += vector3 and a cached transform's localPosition += vector3. We rarely use this script
public class PerformanceTest : MonoBehaviour
{
	void Start ()
	{
		Transform cachedTransform = transform;
		Stopwatch stopwatch = new Stopwatch ();
		// A short sleep before timing lets startup work settle.
		Thread.Sleep (100);
		Vector3 addend = new Vector3 (0.01f, 0.02f, -0.03f);
		//Test speed of transform.localPosition
		stopwatch.Start ();
		// Both loops use the same count and step; each one moves the object by about 100,000 units
		// on x.
		for (int i = 0; i < 10000000; i++) {
			transform.localPosition += addend;
		}
		stopwatch.Stop ();
		UnityEngine.Debug.Log ("rotation: " + stopwatch.ElapsedMilliseconds);

		//Test speed of the cached transform's localPosition
		stopwatch.Reset ();
		stopwatch.Start ();
		for (int i = 0; i < 10000000; i++) {
			cachedTransform.localPosition += addend;
		}
		stopwatch.Stop ();
		UnityEngine.Debug.Log ("localrotation: " + stopwatch.ElapsedMilliseconds);
	}
}
