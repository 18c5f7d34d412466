/*
 * Holds a trajectory ID, a camera ID and a last position, all zero by default.
 */
using System;
using System.Windows;

public class TrajectoryInfo {
	public Guid TrajectoryId = Guid.Empty;
	public Guid CameraId = Guid.Empty;
	public Point LastPosition = new Point(0, 0);
}
