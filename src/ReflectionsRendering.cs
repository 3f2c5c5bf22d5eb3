/*
 * Keeps two reflection probes current. One follows a camera anchor, and the other is sized to the
 * room by UpdateBoxSize. Each is re-rendered on its own frame interval, and both are rendered at
 * once when the room size changes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class ReflectionsRendering : MonoBehaviour
{

	[Tooltip("Camera Anchor Gameobject")]
	public GameObject reflectionPoint;

	public ReflectionProbe cameraFollowReflectionProbe;
	public ReflectionProbe roomCenterReflectionProbe;
	public int floorReflectionsUpdateInterval = 1;
	public int productsReflectionsUpdateInterval = 3;

	float boxSizeOverflow = 0.1f;

	private void Awake()
	{
		cameraFollowReflectionProbe.center = new Vector3(0, 0, 0);
		// Sets a fixed 50-unit cube around the follow probe; only the room probe is resized later.
		cameraFollowReflectionProbe.size = Vector3.one * 50;
	}

	private void Update()
	{
		// Places the probe at the anchor's x and z but at half its height, so an anchor at y 1.6
		// gives a probe at y 0.8.
		cameraFollowReflectionProbe.transform.position = new Vector3(reflectionPoint.transform.position.x, reflectionPoint.transform.position.y * 0.5f,
			reflectionPoint.transform.position.z);
		// An interval of 1 renders every frame and 3 renders every third frame; 0 or less never
		// renders here.
		if (floorReflectionsUpdateInterval > 0)
			if (Time.frameCount % floorReflectionsUpdateInterval == 0)
				if (cameraFollowReflectionProbe.gameObject.activeSelf)
					cameraFollowReflectionProbe.RenderProbe();

		if (productsReflectionsUpdateInterval > 0)
			if (Time.frameCount % productsReflectionsUpdateInterval == 0)
				if (roomCenterReflectionProbe.gameObject.activeSelf)
					roomCenterReflectionProbe.RenderProbe();
	}


	/// <summary>
	/// Updates the size of reflection room box, probe size match with the outer walls of product room.
	/// </summary>
	public void UpdateBoxSize(float width, float length, float height)
	{
		roomCenterReflectionProbe.center = new Vector3(0, 0, 0);
		// Pads each side by boxSizeOverflow, so a width of 4 becomes 4.2; length maps to z and
		// height maps to y.
		roomCenterReflectionProbe.size = new Vector3(width + boxSizeOverflow * 2, height + boxSizeOverflow * 2,
			length + boxSizeOverflow * 2);
		// Centering at half height makes the box span from just below the floor to just above the
		// ceiling.
		roomCenterReflectionProbe.transform.position = Vector3.up * height / 2;
		if (roomCenterReflectionProbe.gameObject.activeSelf) roomCenterReflectionProbe.RenderProbe();
		if (cameraFollowReflectionProbe.gameObject.activeSelf)
			cameraFollowReflectionProbe.RenderProbe();
	}
}
