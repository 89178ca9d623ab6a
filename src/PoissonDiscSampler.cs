using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Poisson disc sampling (Bridson): points in [0,width) x [0,height), no two closer than
/// minDistance. Draws from UnityEngine.Random, so a seeded Random gives the same points.
/// </summary>
public class PoissonDiscSampler {
	// Candidates tried around an active point before it is retired.
	const int k = 30;

	float width;
	float height;
	float radius2;
	float cellSize;
	// Each cell holds at most one sample, as its diagonal is minDistance.
	Vector2?[,] grid;

	public PoissonDiscSampler(float width, float height, float minDistance) {
		this.width = width;
		this.height = height;
		radius2 = minDistance * minDistance;
		cellSize = minDistance / Mathf.Sqrt(2);
		// One extra cell keeps a point drawn exactly on the far edge inside the grid.
		grid = new Vector2?[Mathf.FloorToInt(width / cellSize) + 1, Mathf.FloorToInt(height / cellSize) + 1];
	}

	public List<Vector2> Samples() {
		List<Vector2> samples = new List<Vector2>();
		List<Vector2> active = new List<Vector2>();

		Vector2 first = new Vector2(Random.value * width, Random.value * height);
		AddSample(first, samples, active);

		while (active.Count > 0) {
			int i = Random.Range(0, active.Count);
			Vector2 sample = active[i];
			bool found = false;

			for (int j = 0; j < k; j++) {
				// Candidate in the ring between minDistance and twice that around the sample.
				float angle = Random.value * Mathf.PI * 2;
				float r = Mathf.Sqrt(Random.value * 3 * radius2 + radius2);
				Vector2 candidate = sample + r * new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));

				if (candidate.x >= 0 && candidate.x < width && candidate.y >= 0 && candidate.y < height && IsFarEnough(candidate)) {
					AddSample(candidate, samples, active);
					found = true;
					break;
				}
			}

			if (!found) {
				active.RemoveAt(i);
			}
		}

		return samples;
	}

	void AddSample(Vector2 sample, List<Vector2> samples, List<Vector2> active) {
		samples.Add(sample);
		active.Add(sample);
		grid[(int)(sample.x / cellSize), (int)(sample.y / cellSize)] = sample;
	}

	bool IsFarEnough(Vector2 sample) {
		int x = (int)(sample.x / cellSize);
		int y = (int)(sample.y / cellSize);
		int xmin = Mathf.Max(x - 2, 0);
		int ymin = Mathf.Max(y - 2, 0);
		int xmax = Mathf.Min(x + 2, grid.GetLength(0) - 1);
		int ymax = Mathf.Min(y + 2, grid.GetLength(1) - 1);

		for (int i = xmin; i <= xmax; i++) {
			for (int j = ymin; j <= ymax; j++) {
				Vector2? s = grid[i, j];
				if (s.HasValue && (s.Value - sample).sqrMagnitude < radius2) {
					return false;
				}
			}
		}
		return true;
	}
}
