/*
 * Holds the shared state for the camera behaviors: zoom speeds and offsets, the work events and
 * camera component they drive, the four behavior instances with a CurrentBehavior slot, and the
 * input and screen services.
 */
using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;
using Integrity.Utils;
using Microsoft.Xna.Framework;

namespace EldaNor.CameraControl
{
	public class CameraBehaviorData
	{
		public float ZoomInSpeed = 25f;

		public float ZoomOutSpeed = 10f;

		public Vector3 ZoomInOffset;

		public Vector3 ZoomOutOffset;

		public WorkEventTrackFollower TrackFollower;

		public WorkEvent RightTrigger;

		public WorkEventCameraTarget CameraTarget;

		public CameraComponent CameraComponent;

		public CameraBehavior CurrentBehavior;

		public CameraBehaviorFlush FlushBehavior;

		public CameraBehaviorNormal NormalBehavior;

		public CameraBehaviorTargetZoomIn TargetZoomInBehavior;

		public CameraBehaviorTargetZoomOut TargetZoomOutBehavior;

		public CameraBehaviorTargetZoom TargetZoomBehavior;

		public IInputService InputService;

		public IScreenManagerService ScreenManagerService;

		public CameraBehaviorData()
		{
			// Both offsets are set here rather than in field initializers. The zoomed-in offset
			// sits closer behind the target (z -1.2 against -3) and slightly lower (1.3 against
			// 1.5).
			ZoomOutOffset = new Vector3( -0.5f, 1.5f, -3f );
			ZoomInOffset = new Vector3( -0.4f, 1.3f, -1.2f );
		}
	}
}
