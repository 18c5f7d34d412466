/*
 * Lists camera placements: street, big or small room, horizontal or vertical.
 */
namespace Gardalor.Analysis
{
	public enum CamerasPositions
	{
		StreetHorizontal = 0,
		StreetVertical = 1,
		BigRoomHorizontal = 2,
		SmallRoomHorizontal = 3,
		RoomVertical = 4
	}
}
