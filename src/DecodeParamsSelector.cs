/*
 * Keeps the decode parameters chosen for the current video source and quality. It recomputes them
 * whenever either changes or the source reports new optimal parameters, and raises
 * CurrentParamsChanged only when the result differs. All state is guarded by one lock, and the
 * event is raised after that lock is released.
 */
using System;

internal class DecodeParamsSelector
{
	private DecodeParams currentParams;

	private IVideoDecoder source;

	private Quality quality = Quality.None;

	private readonly object syncRoot = new object();

	public DecodeParams CurrentParams
	{
		get
		{
			lock (syncRoot)
			{
				return currentParams;
			}
		}
	}

	public event Action<DecodeParams> CurrentParamsChanged;

	public void SetQuality(Quality newQuality)
	{
		lock (syncRoot)
		{
			if (Equals(quality, newQuality))
			{
				return;
			}
			quality = newQuality;
		}
		UpdateParams();
	}

	public void DetachSource()
	{
		lock (syncRoot)
		{
			if (source == null)
			{
				return;
			}
			// Unsubscribing stops the detached decoder from triggering further recomputation.
			source.OptimalParamsChanged -= OnSourceParamsChanged;
			source = null;
		}
		UpdateParams();
	}

	public void SetSource(IVideoDecoder newSource)
	{
		lock (syncRoot)
		{
			if (this.source == newSource)
			{
				return;
			}
			if (source != null)
			{
				source.OptimalParamsChanged -= OnSourceParamsChanged;
			}
			source = newSource;
			if (source != null)
			{
				source.OptimalParamsChanged += OnSourceParamsChanged;
			}
		}
		UpdateParams();
	}

	private void UpdateParams()
	{
		lock (syncRoot)
		{
			// With no source, or a quality of None, there are no parameters; the event fires once
			// when they drop to null.
			if (source == null || quality == null || quality.Equals(Quality.None))
			{
				if (currentParams == null)
				{
					return;
				}
				currentParams = null;
			}
			else
			{
				DecodeParams previousParams = currentParams;
				currentParams = source.GetOptimalDecodedVideoParams(quality);
				// A recomputation that yields equal parameters raises no event.
				if (currentParams.Equals(previousParams))
				{
					return;
				}
			}
		}
		this.CurrentParamsChanged?.Invoke(currentParams);
	}

	private void OnSourceParamsChanged()
	{
		UpdateParams();
	}
}
