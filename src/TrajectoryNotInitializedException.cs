using System;

/// <summary>
/// Carries a fixed message; no inner exception or details.
/// </summary>
public class TrajectoryNotInitializedException : Exception {
	public TrajectoryNotInitializedException() : base("Траектория не инициализирована") {

	}
}
