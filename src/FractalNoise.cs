using System;

/// <summary>
/// Musgrave's hybrid multifractal over a 2D gradient noise. H sets how fast the octaves fade,
/// lacunarity the step in frequency from one octave to the next, and octaves how many are summed
/// (a fractional part adds that share of one more octave).
/// </summary>
public class FractalNoise
{
	float m_Lacunarity;
	float m_Octaves;
	float[] m_Exponent;
	int[] m_Perm = new int[512];

	public FractalNoise(float H, float lacunarity, float octaves)
	{
		m_Lacunarity = lacunarity;
		m_Octaves = octaves;

		// The weight of octave i falls as the frequency raised to -H.
		m_Exponent = new float[(int)octaves + 1];
		float frequency = 1.0f;
		for (int i = 0; i < m_Exponent.Length; i++)
		{
			m_Exponent[i] = (float)Math.Pow(frequency, -H);
			frequency *= lacunarity;
		}

		// A fixed shuffle, so the same inputs always give the same noise.
		Random random = new Random(0);
		for (int i = 0; i < 256; i++)
			m_Perm[i] = i;
		for (int i = 255; i > 0; i--)
		{
			int j = random.Next(i + 1);
			int swap = m_Perm[i];
			m_Perm[i] = m_Perm[j];
			m_Perm[j] = swap;
		}
		for (int i = 0; i < 256; i++)
			m_Perm[256 + i] = m_Perm[i];
	}

	public float HybridMultifractal(float x, float y, float offset)
	{
		// The first octave sets the weight that scales the detail added by the next ones.
		float result = (Noise(x, y) + offset) * m_Exponent[0];
		float weight = result;
		x *= m_Lacunarity;
		y *= m_Lacunarity;

		int i;
		for (i = 1; weight > 0.001f && i < (int)m_Octaves; i++)
		{
			if (weight > 1.0f)
				weight = 1.0f;

			float signal = (Noise(x, y) + offset) * m_Exponent[i];
			result += weight * signal;
			weight *= signal;

			x *= m_Lacunarity;
			y *= m_Lacunarity;
		}

		float remainder = m_Octaves - (int)m_Octaves;
		if (remainder != 0.0f)
			result += remainder * Noise(x, y) * m_Exponent[i];

		return result;
	}

	/// <summary>
	/// Gradient noise in about -1..1: zero on every lattice point, blended smoothly between them.
	/// </summary>
	float Noise(float x, float y)
	{
		int xi = (int)Math.Floor(x);
		int yi = (int)Math.Floor(y);
		float fx = x - xi;
		float fy = y - yi;
		xi &= 255;
		yi &= 255;

		float u = Fade(fx);
		float v = Fade(fy);

		float n00 = Gradient(m_Perm[m_Perm[xi] + yi], fx, fy);
		float n10 = Gradient(m_Perm[m_Perm[xi + 1] + yi], fx - 1, fy);
		float n01 = Gradient(m_Perm[m_Perm[xi] + yi + 1], fx, fy - 1);
		float n11 = Gradient(m_Perm[m_Perm[xi + 1] + yi + 1], fx - 1, fy - 1);

		float nx0 = n00 + u * (n10 - n00);
		float nx1 = n01 + u * (n11 - n01);
		return nx0 + v * (nx1 - nx0);
	}

	static float Fade(float t)
	{
		return t * t * t * (t * (t * 6 - 15) + 10);
	}

	// One of eight directions, picked by the hash.
	static float Gradient(int hash, float x, float y)
	{
		switch (hash & 7)
		{
			case 0: return x + y;
			case 1: return x - y;
			case 2: return -x + y;
			case 3: return -x - y;
			case 4: return x;
			case 5: return -x;
			case 6: return y;
			default: return -y;
		}
	}
}
