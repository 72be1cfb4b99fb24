/*
 * Receives path points through MoveTo and AddPoint, with settable extrude and sample distance.
 */
using SVector2=UnityEngine.Vector2;
using SColor=UnityEngine.Color;

namespace Blaze {
	public interface PointReceiver {
		void MoveTo (float x, float y);
		void AddPoint (float x, float y);
		float ExtrudeBy {get;set;}
		float SampleDistance {get;set;}
	}
}
