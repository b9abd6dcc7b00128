using UnityEngine;

/// <summary>
/// The observer's view over the table. While control is on, a horizontal drag turns the view
/// around the table up to maxAngle either way; shake() jolts it for shakeDuration seconds.
/// </summary>
public class ObserverController : MonoBehaviour
{
	public float maxAngle = 15.0f;
	// Degrees per screen pixel dragged.
	public float dragSpeed = 0.1f;
	public float shakeDuration = 0.5f;
	public float shakeRange = 2.0f;

	bool controllerUpdate = false;
	bool dragging = false;
	float lastPointerX;
	float angle;
	float shakeTime;
	Vector3 originPosition;
	Vector3 originAngles;

	void Awake()
	{
		originPosition = transform.localPosition;
		originAngles = transform.localEulerAngles;
	}

	public void setControllerUpdate(bool enable)
	{
		// A drag in progress is dropped, so it does not jump when control comes back.
		controllerUpdate = enable;
		dragging = false;
	}

	public void shake()
	{
		shakeTime = shakeDuration;
	}

	void Update()
	{
		if (controllerUpdate && Input.GetMouseButton(0))
		{
			if (dragging)
			{
				angle = Mathf.Clamp(angle + (Input.mousePosition.x - lastPointerX) * dragSpeed, -maxAngle, maxAngle);
			}
			dragging = true;
			lastPointerX = Input.mousePosition.x;
		}
		else
		{
			dragging = false;
		}
		transform.localEulerAngles = originAngles + new Vector3(0.0f, angle, 0.0f);

		// The jolt fades out linearly over the shake.
		Vector3 offset = Vector3.zero;
		if (shakeTime > 0.0f)
		{
			shakeTime -= Time.deltaTime;
			Vector2 jolt = Random.insideUnitCircle * shakeRange * Mathf.Max(shakeTime, 0.0f) / shakeDuration;
			offset = new Vector3(jolt.x, jolt.y, 0.0f);
		}
		transform.localPosition = originPosition + offset;
	}
}
