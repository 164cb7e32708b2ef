using UnityEngine;

/// <summary>
/// A squash block: moves out along its rotation and back again, to and fro. Reset puts it back.
/// </summary>
public class SquashBlockController : MonoBehaviour
{
	public float distance = 0.32f;
	public float period = 2.0f;

	protected Vector3 startPosition;
	protected float time;

	private void Start()
	{
		startPosition = transform.position;
	}

	private void Update()
	{
		time += Time.deltaTime;
		float phase = time % period / period;
		float angle = transform.eulerAngles.z * Mathf.Deg2Rad;
		transform.position = startPosition + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * (distance * (1 - Mathf.Abs(2 * phase - 1)));
	}

	public void Reset()
	{
		time = 0;
		transform.position = startPosition;
	}
}
