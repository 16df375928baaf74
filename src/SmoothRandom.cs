/*
 * Returns slowly varying pseudo-random values by sampling one lazily created FractalNoise instance
 * at a time of totalTime × speed × 0.01; the scalar version scales that time by a further 0.01.
 */
using Microsoft.Xna.Framework;

public class SmoothRandom
{
	static FractalNoise s_Noise;

	public static Vector3 GetVector3(float speed, float totalTime)
	{
		float time = totalTime * 0.01f * speed;

		return new Vector3(Get().HybridMultifractal(time, 15.73f, 0.58f),
						   Get().HybridMultifractal(time, 63.94f, 0.58f),
						   Get().HybridMultifractal(time, 0.2f, 0.58f));
	}

	public static float Get(float speed, float totalTime)
	{
		float time = totalTime * 0.01f * speed;

		return Get().HybridMultifractal(time * 0.01f, 15.7f, 0.65f);
	}

	static FractalNoise Get()
	{
		if (s_Noise == null)
		{
			s_Noise = new FractalNoise(1.27f, 2.04f, 8.36f);
		}
		return s_Noise;

	}
}
