/*
 * Keeps a marker on the player and turns touch input into pointer movement, camera rotation and
 * zoom. One touch moves the director child when the d-pad is enabled. With two touches, the drag
 * direction chooses the action: mostly vertical rotates, mostly horizontal zooms. After the input
 * is handled, each LateUpdate snaps the marker to the player and orients it to the surface. It
 * then eases the camera toward a height-based position offset by accelerometer input. Camera
 * height is kept in Global.use.cameraHeight_cur, which other code can also read and set.
 */
using System;
using UnityEngine;

[Serializable]
public class MarkerController : MonoBehaviour
{
	private Transform myTransform;
	public Transform myDirector;
	public bool onSurface;
	private float directorsLength = 1.2f;

	private Vector2 vOffset;

	private int reverseControl = -1;

	private float myHeight_default;
	
	private float touchCoeff = 0.6f;
	private float touchLerpCoeff = 4f;
	
	private float modRotationSpeed = 0.5f;
	
	private float offset;

	private float cameraPanAngle = 50.0f;

	private float cameraHeight_min = 4.5f;
	private float cameraHeight_max = 14.0f;
	private float cameraZoomSpeed = 0.1f;

	private float cameraHeightCoeff;
	private float cameraAccelCoeff = 3.6f;

	private Vector3 vCameraPos;

	private float sign;

	private Vector3 vDirectorOffset = Vector3.zero;

	public void CameraSetHeight(int _sign)
	{
		// Starts from the camera's actual local height rather than the stored value, so a positive
		// _sign lowers it by 0.1 per call.
		Global.use.cameraHeight_cur = Common.@object._camera.localPosition.y-_sign*cameraZoomSpeed;
		Global.use.cameraHeight_cur = Mathf.Clamp(Global.use.cameraHeight_cur, cameraHeight_min, cameraHeight_max);
	}

	public void Awake(){myTransform = transform;}

	public void Start()
	{
		// A multiplier on rotation offsets: 1 normally, -1 when inverted camera is on.
		reverseControl = !Common.@object.invertCameraOn ? 1 : -1;
			
		Vector3 vAngles = Common.@object._camera.eulerAngles;
		vAngles.x = cameraPanAngle;
		Common.@object._camera.eulerAngles = vAngles;

		Vector3 vPosition = Common.@object._camera.localPosition;
		vPosition.y = Global.use.cameraHeight_cur;
		Common.@object._camera.localPosition = vPosition;

		// The accelerometer offset scale grows with height. At 4.5 it is 0.5, and at 14 it is
		// 0.5+3.6*9.5/14 ≈ 2.94.
		cameraHeightCoeff = 0.5f+cameraAccelCoeff*(Global.use.cameraHeight_cur-cameraHeight_min)/(cameraHeight_max);
	}

	public void CameraRotate()
	{
		offset = 0;

		// A finger right of the touch center adds -y and one left of it adds +y, so a twist (right
		// finger up, left finger down) adds both fingers to the rotation.
		if (Common.input.vTouchFirstPos.x >= Common.input.vTouchCenterPos.x)
			offset = reverseControl*-Common.input.vTouchFirst.y;
		else
			offset = reverseControl*Common.input.vTouchFirst.y;

		if (Common.input.vTouchSecondPos.x <= Common.input.vTouchCenterPos.x)
			offset += reverseControl*Common.input.vTouchSecond.y;
		else
			offset -= reverseControl*Common.input.vTouchSecond.y;

		// Offset 4 turns the marker -2 degrees about its local up axis this frame.
		myTransform.Rotate(0.0f, -offset * modRotationSpeed, 0.0f, Space.Self);
	}

	public void CameraZoom()
	{
		// Skipped while cameraFocus is set or while both fingers move 0.5 or less horizontally.
		if(!Global.use.cameraFocus && (Mathf.Abs(Common.input.vTouchFirst.x) > 0.5f || Mathf.Abs(Common.input.vTouchSecond.x) > 0.5f))
		{
			// Right-side fingers count +x and left-side fingers -x. Spreading (right +1, left -1)
			// gives sign 2, which lowers the height by 0.2 and zooms in.
			if (Common.input.vTouchFirstPos.x >= Common.input.vTouchCenterPos.x)
				sign = Common.input.vTouchFirst.x;
			else
				sign = -Common.input.vTouchFirst.x;

			if (Common.input.vTouchSecondPos.x <= Common.input.vTouchCenterPos.x)
				sign -= Common.input.vTouchSecond.x;
			else
				sign += Common.input.vTouchSecond.x;

			Global.use.cameraHeight_cur = Global.use.cameraHeight_cur-sign*cameraZoomSpeed;
			Global.use.cameraHeight_cur = Mathf.Clamp(Global.use.cameraHeight_cur, cameraHeight_min, cameraHeight_max);

			cameraHeightCoeff = 0.5f+cameraAccelCoeff*(Global.use.cameraHeight_cur-cameraHeight_min)/(cameraHeight_max);
		}
	}

	public void LateUpdate()
	{
		if (Global.use._player)
		{
			// The 0.6 factor is applied after the lerp and fed back. At 60 fps and time scale 1
			// the lerp factor is about 0.067, so a steady drag settles near 0.09 of the raw value.
			vOffset = new Vector2(Mathf.Lerp(vOffset.x, Common.input.vTouchFirst.x, touchLerpCoeff*Common.tool.gameTimeScale*Time.deltaTime),
				Mathf.Lerp(vOffset.y, Common.input.vTouchFirst.y, touchLerpCoeff*Common.tool.gameTimeScale*Time.deltaTime))*touchCoeff;

			if(Common.input.onTouch != 0)
			{
				if(Common.input.onTouch>1)
				{
					// Vertical motion outweighing horizontal across both fingers means rotate;
					// otherwise zoom.
					if(Mathf.Abs(Common.input.vTouchFirst.y)+Mathf.Abs(Common.input.vTouchSecond.y)>Mathf.Abs(Common.input.vTouchFirst.x)+Mathf.Abs(Common.input.vTouchSecond.x))
						CameraRotate();

					else CameraZoom();
				}

				else
				{
					if(Common.input.dPadEnabled)
					{						
						// The pointer offset accumulates each frame and is clamped to a 1.2
						// radius.
						vDirectorOffset += (Vector3)vOffset;

						if(vDirectorOffset.magnitude > directorsLength)
						vDirectorOffset = vDirectorOffset.normalized*directorsLength;

						Common.input.controllerRotation = 0f;
					}

					else
					{
						vOffset = Vector2.zero;
						// Without d-pad steering, the pointer eases back to center at rate 14 per
						// second of game time.
						vDirectorOffset = Vector3.Lerp(vDirectorOffset, Vector3.zero, 14.0f* Common.tool.gameTimeScale * Time.deltaTime);
					}
				}
			}

			else
			{
				vOffset = Vector2.zero;
				vDirectorOffset = Vector3.Lerp(vDirectorOffset, Vector3.zero, 14.0f* Common.tool.gameTimeScale * Time.deltaTime);
			}

			// Drag x and y map to local x and z, on a plane 0.2 above the marker.
			myDirector.localPosition = new Vector3(vDirectorOffset.x, 0.2f, vDirectorOffset.y);
			myTransform.position = Global.use._player.position;

			Global.use.OrientOnSurface(onSurface, myTransform, myHeight_default, myTransform.TransformDirection(Vector3.forward));

			// At height h the camera sits at (0, h, -h/2); for example, h=8 gives (0,8,-4). The
			// accelerometer reading is remapped to (-y, z, x) and scaled by cameraHeightCoeff.
			vCameraPos = new Vector3(0, Global.use.cameraHeight_cur, -Global.use.cameraHeight_cur/2)+
				new Vector3(-Common.input.vAccel_res.y, Common.input.vAccel_res.z, Common.input.vAccel_res.x)*cameraHeightCoeff;

			// Eases at 2*deltaTime, which is not game-time scaled, so the camera keeps settling at
			// time scale 0.
			Common.@object._camera.localPosition = Vector3.Lerp(Common.@object._camera.localPosition, vCameraPos, 2*Time.deltaTime);
			Common.@object._skybox.position = Common.@object._camera.position;

			// The skybox always follows the camera but only spins while the level is playable.
			if(Common.@object.levelPlayable)
				Common.@object._skybox.Rotate(Vector3.one*0.5f* Common.tool.gameTimeScale * Time.deltaTime, Space.World);
		}
	}
}
