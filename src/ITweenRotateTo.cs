using System;

/// <summary>
/// Settings of a local iTween.RotateTo about one axis; callers feed them straight into
/// iTween.Hash, with the axis name as the key.
/// </summary>
[Serializable]
public class ITweenRotateTo
{
	public Axis axis = Axis.y;
	public float angle;
	public iTween.EaseType easeType = iTween.EaseType.linear;
	public float rotateTime = 1f;

	public ITweenRotateTo()
	{
	}

	public ITweenRotateTo(float rotateTime = 1f, float angle = 0f, Axis axis = Axis.y, iTween.EaseType easeType = iTween.EaseType.linear)
	{
		this.rotateTime = rotateTime;
		this.angle = angle;
		this.axis = axis;
		this.easeType = easeType;
	}
}
