/*
 * Holds two small utilities: a frame pacing check and a set of planar geometry and image helpers.
 * FrameTimeChecker pushes each frame timestamp into a FrameTimeHistory, a fixed array kept newest
 * first, and compares the mean gap between stored timestamps against a limit. ShapeGeometry works
 * on raw three-byte-per-pixel buffers addressed as row offset plus column times three, where the
 * row step is the imageWidth argument, turning them into masks and colour lists. It also fits
 * lines to point sets with a ternary search over angle, using the nested InfiniteLine, whose
 * unit-normal form a·x+b·y+c=0 the fitting, distance and extent methods all rely on. The remaining
 * methods test and compute segment intersections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.ServiceProcess;
using System.ServiceModel;
using System.Configuration.Install;
using System.Net.Security;
using System.Linq;
using System.Xml.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Web;
using System.Windows;
using Point = System.Windows.Point;

public class FrameTimeChecker : FrameTimeCheckerBase {
	readonly FrameTimeHistory history;

	public FrameTimeChecker(double maxFrameIntervalMs)
		: base(maxFrameIntervalMs) {
		// The history keeps up to 50 timestamps and uses the limit as its fallback interval, so a
		// history holding one entry reports the limit plus one.
		history = new FrameTimeHistory(50, MaxFrameIntervalMs);
	}
	/// <summary>
	/// The new time stays in the history only when the frame is judged slow; otherwise RemoveOldest
	/// drops an entry again. With a 20 ms limit, the first call on an empty history sees count 1,
	/// an average of 21, and returns true.
	/// </summary>
	public override bool IsFrameSlow(DateTime frameTime) {
		try {
			history.Add(frameTime);
			if(history.AverageIntervalMs()>MaxFrameIntervalMs) {
				return true;
			}
			history.RemoveOldest();
			return false;
		}
		catch(Exception ex) {
			// Any failure empties the history and logs it, so the next call starts from scratch
			// and this frame counts as not slow.
			history.Clear();
			ErrorLogger.Log(ex,"Ошибка обработки времени кадра");
			return false;
		}

	}
}
/// <summary>
/// Fixed-size timestamp store with index 0 as the most recent entry and count marking how many
/// leading slots are valid.
/// </summary>
public class FrameTimeHistory {
	readonly int capacity;
	readonly DateTime[] times;
	int count;
	readonly double defaultIntervalMs;

	public FrameTimeHistory(int capacity,double defaultIntervalMs) {
		this.capacity = capacity;
		// One spare slot lets ShiftRight move the last valid entry without losing it and lets
		// RemoveOldest read index i+1 for every i below capacity.
		times = new DateTime[this.capacity + 1];
		count = 0;
		this.defaultIntervalMs = defaultIntervalMs;
	}

	/// <summary>
	/// Once count reaches capacity, the shift pushes the oldest value into the spare slot and count
	/// stays at capacity.
	/// </summary>
	public void Add(DateTime time) {
		ShiftRight();
		times[0] = time;
		if(count<capacity) {
			count++;
		}
	}

	void ShiftRight() {
		for(int i = capacity;i > 0;i--) {
			times[i] = times[i - 1];
		}
	}

	/// <summary>
	/// Averages the gaps between adjacent valid entries, newer minus older; for stored times 100,
	/// 80 and 50 ms the gaps are 20 and 30, giving 25.
	/// </summary>
	public double AverageIntervalMs() {
		// A single entry has no gap, so the fallback plus one is returned, which exceeds the
		// fallback itself.
		if(count==1) {
			return defaultIntervalMs+ 1;
		}
		double sum=0;
		for(int i = 1;i<count;i++) {
			sum+=IntervalAt(i);
		}
		return sum / (count - 1);
	}

	double IntervalAt(int i) {
		return (times[i - 1]-times[i]).TotalMilliseconds;
	}

	/// <summary>
	/// Shifts every slot one place toward index 0, discarding times[0], and lowers count by one.
	/// </summary>
	public void RemoveOldest() {
		for(int i = 0;i<capacity;i++) {
			times[i] = times[i + 1];
		}
		count--;
	}

	/// <summary>
	/// Only count is reset; old timestamps remain in the array but fall outside the valid range.
	/// </summary>
	public void Clear() {
		count = 0;
	}
}
public static class ShapeGeometry {
	/// <summary>
	/// Tolerance InfiniteLine uses to treat coefficients and line lengths as zero.
	/// </summary>
	public const double Epsilon = 0.0000001;

	public static int Area(Rectangle rectangle) {
		if(rectangle.IsEmpty)
			return 0;
		else
			return rectangle.Width * rectangle.Height;
	}

	public static double Area(Rect rect) {
		return rect.Width * rect.Height;
	}

	/// <summary>
	/// Marks cells whose matrix entry is non-zero and whose filtered byte at offset 2 reaches
	/// diffColor, using a fixed radius of 2, a 5 by 5 window. Every byte of the filtered copy is 0
	/// or 255, so for diffColor between 1 and 255 a cell is true exactly when its pixel turned
	/// white.
	/// </summary>
	public static bool[,] CreateMask(int widthSize,int heightSize,int imageWidth,byte[] bitmapData,byte[,] matrix,int diffColor) {
		bool[,] image = new bool[widthSize,heightSize];
		for(int i = 0;i<widthSize;i++)
			for(int j = 0;j<heightSize;j++)
				image[i,j] = false;
		byte[] newBitmapData = FilterPixels(bitmapData,matrix,widthSize,heightSize,2,diffColor,imageWidth);
		for(int i = 0;i<widthSize;i++)
			for(int j = 0;j<heightSize;j++) {
				if(matrix[i,j]!=0 && newBitmapData[j * imageWidth + i * 3 + 2]>=diffColor) {
					image[i,j] = true;
				}
			}
		return image;
	}

	/// <summary>
	/// Возвращает копию изображения, в которой пиксель становится белым, если в его окрестности есть пиксель,
	/// отличающийся по цвету больше чем на diffColor, иначе чёрным
	/// </summary>
	public static byte[] FilterPixels(byte[] bitmapData, byte[,] enableActivityMatrix, int widthSize, int heightSize, int diffSize, int diffColor, int imageWidth) {
		// Works on a copy so the caller's buffer is left unchanged.
		byte[] newBitmapData = new byte[bitmapData.Length];
		Array.Copy(bitmapData, newBitmapData, bitmapData.Length);
		//функция модифицирует newBitmapData
		ApplyContrastFilter(newBitmapData, enableActivityMatrix, widthSize, heightSize, diffSize, diffColor, imageWidth);
		return newBitmapData;
	}
	//Берём пиксель. Ищем в окрестности размером 2 * diffSize + 1 самую отдалённую по цвету точку
	//Если отличие больше diffColor, пиксель становится белым, иначе чёрным
	static void ApplyContrastFilter(byte[] bitmapData,byte[,] enableActivityMatrix,int widthSize,int heightSize,int diffSize,int diffColor,int imageWidth) {
		int fullAreaSize = 2 * diffSize + 1;
		// The output starts all zero and replaces the whole input at the end, so pixels that are
		// never a window centre, including a border diffSize pixels wide and centres the matrix
		// disables, come out black.
		byte[] newBitmapData = new byte[bitmapData.Length];
		int i, j;
		int curpix;

		j = 0;
		curpix = 0;
		// j and i are the window's top-left corner; windows must fit wholly inside widthSize by
		// heightSize, so centres run from diffSize to size minus diffSize minus one.
		while(j<heightSize - fullAreaSize + 1) {
			i = 0;
			int curpixLine = 0;
			while(i<widthSize - fullAreaSize + 1) {
				// A null matrix enables every centre; the matrix is indexed by the centre pixel,
				// not the corner.
				if(enableActivityMatrix==null || enableActivityMatrix[i + diffSize,j + diffSize]!=0) {
					// curpix is the byte offset of the window's top row and curpixLine that of its
					// left column; adding diffSize rows and diffSize pixels reaches the centre.
					// With diffSize 2, imageWidth 300 and corner (0,0) the centre is byte 606.
					int pos = curpix + curpixLine + diffSize * (imageWidth + 3);
					byte curR = bitmapData[pos + 2];
					byte curG = bitmapData[pos + 1];
					byte curB = bitmapData[pos];
					double maxdiff = double.MinValue;
					int rowpix = curpix;
					for(int k = 0;k<fullAreaSize;k++) {
						int curposline = rowpix + curpixLine;
						for(int f = 0;f<fullAreaSize;f++) {
							int R2 = bitmapData[curposline + 2];
							int G2 = bitmapData[curposline + 1];
							int B2 = bitmapData[curposline];
							double diff = (double)(curR - R2)*(curR - R2)+(double)(curG - G2)*(curG - G2)+(double)(curB - B2)*(curB - B2);//чтобы не вычислять корни
							maxdiff = Math.Max(maxdiff,diff);
							curposline += 3;
						}
						rowpix += imageWidth;
					}
					// The threshold is squared to match the squared distance: with diffColor 10, a
					// neighbour differing by 6 in each channel gives 108, which exceeds 100 and
					// turns the centre white.
					if(maxdiff>diffColor*diffColor) {
						curR = 255;
						curG = 255;
						curB = 255;
					} else {
						curB = curG = curR = 0;
					}
					newBitmapData[pos + 2] = curR;
					newBitmapData[pos + 1] = curG;
					newBitmapData[pos] = curB;
				}
				i++;
				curpixLine += 3;
			}
			j++;
			curpix+=imageWidth;
		}
		Array.Copy(newBitmapData,bitmapData,bitmapData.Length);
	}

	/// <summary>
	/// Fits a line through the centroid by ternary search on its direction angle in [0, π],
	/// minimising SumSquaredDistances; the search stops after countIterations rounds or once the
	/// bracket is narrower than 0.0001 radians.
	/// </summary>
	public static InfiniteLine FitLine(List<int> pointsX,List<int> pointsY,int countIterations) {
		double avgX = pointsX.ConvertAll(x => (double)x).Sum();
		double avgY = pointsY.ConvertAll(y => (double)y).Sum();
		//Статистика
		if(pointsX.Count==0) {
			return new InfiniteLine(0,0,0);
		}
		avgX = avgX / pointsX.Count;
		avgY = avgY /pointsY.Count;
		double a1 = 0;
		double a2 = Math.PI;
		/*Описание параметров
		 * countIterations - количество итераций троичного поиска угла
		*/
		for(int i = 0;i<countIterations && Math.Abs(a1 - a2)>0.0001;i++) {
			double bestSquare1 = a1 + (a2 - a1) / 3;
			double bestSquare2 = a2 - (a2 - a1) / 3;
			// When the angle at one third has the smaller error, the upper bound moves in;
			// otherwise the lower bound does.
			if(SumSquaredDistances(new InfiniteLine(avgX,avgY,avgX+Math.Cos(bestSquare1),avgY+Math.Sin(bestSquare1)),pointsX,pointsY)<
			     SumSquaredDistances(new InfiniteLine(avgX,avgY,avgX+Math.Cos(bestSquare2),avgY+Math.Sin(bestSquare2)),pointsX,pointsY))
				a2 = bestSquare2;
			else
				a1 = bestSquare1;
		}
		// The result passes through the centroid and the point one unit away along angle a1.
		return new InfiniteLine(avgX,avgY,avgX+Math.Cos(a1),avgY+Math.Sin(a1));
	}

	static double SumSquaredDistances(InfiniteLine line,List<int> pointsX,List<int> pointsY) {
		int count = pointsX.Count;
		double dist = 0;
		for(int i = 0;i<count;i++) {
			int x = pointsX[i];
			int y = pointsY[i];
			double distPointToLine = Math.Abs(InfiniteLine.DistanceTo(line,x,y));
			dist+=distPointToLine*distPointToLine;
		}
		return dist;
	}
	/// <summary>
	/// Height is the spread of signed values from Evaluate against the fitted line; width is the
	/// spread against a second line through the centroid that is perpendicular to it.
	/// </summary>
	public static void MeasureExtents(List<int> pointsX,List<int> pointsY,out double width,out double height) {
		width = height = 0;
		if(pointsX.Count==0)
			return;
		// Starting from a bracket of π, the 0.0001 stop is reached after about 26 rounds, before
		// the 40-iteration cap.
		InfiniteLine lineOls = FitLine(pointsX,pointsY,40);
		double min = double.MaxValue;
		double max = double.MinValue;
		for(int i = 0;i<pointsX.Count;i++) {
			double val = InfiniteLine.Evaluate(lineOls,pointsX[i],pointsY[i]);
			min = Math.Min(min,val);
			max = Math.Max(max,val);
		}
		height = max-min;
		double avgX = pointsX.ConvertAll(x => (double)x).Sum()*1.0/pointsX.Count;
		double avgY = pointsY.ConvertAll(y => (double)y).Sum()*1.0/pointsY.Count;
		// Points (avgX, avgY) and (avgX+A, avgY+B) span the normal of lineOls, so this line is
		// perpendicular to it and values measured against it run along the fitted line.
		InfiniteLine newLineOls = new InfiniteLine(avgX,avgY,(lineOls.A+avgX),lineOls.B+avgY);
		min = double.MaxValue;
		max = double.MinValue;
		for(int i = 0;i<pointsX.Count;i++) {
			double val = InfiniteLine.Evaluate(newLineOls,pointsX[i],pointsY[i]);
			min = Math.Min(min,val);
			max = Math.Max(max,val);
		}
		width = max-min;
		// The swap makes width the horizontal-ish extent when the line lies more than 45° from
		// horizontal.
		if(!InfiniteLine.IsNearHorizontal(lineOls,45)) {
			double temp = width;
			width = height;
			height = temp;
		}
	}

	/// <summary>
	/// Collects one colour per enabled matrix cell, column by column; the byte at offset 2 becomes
	/// red and the byte at offset 0 blue, reading pixels in blue-green-red order.
	/// </summary>
	public static Color[] ExtractColors(int widthSize,int heightSize,int imageWidth,byte[] bitmapData,byte[,] matrix) {
		System.Collections.Generic.List<Color> activePixels = new System.Collections.Generic.List<Color>();
		for(int i = 0;i<widthSize;i++) {
			for(int j = 0;j<heightSize;j++) {
				if(matrix[i,j]!=0) {
					var R = bitmapData[j * imageWidth + i * 3];
					var G = bitmapData[j * imageWidth + i * 3 + 1];
					var B = bitmapData[j * imageWidth + i * 3 + 2];
					activePixels.Add(Color.FromArgb(B,G,R));
				}
			}
		}
		return activePixels.ToArray();
	}
	/// <summary>
	/// Line a·x+b·y+c=0. Its constructors scale (a,b) to unit length, so Evaluate gives a signed
	/// distance, and flip signs so the first non-zero coefficient is positive, giving one
	/// representation per line.
	/// </summary>
	public struct InfiniteLine {
		double coefA,coefB,coefC;

		public InfiniteLine(double a,double b,double c) {
			coefA=a;
			coefB=b;
			coefC=c;
			Normalize();
		}


		public double A {get {return coefA;}}
		public double B {get {return coefB;}}
		public double C {get {return coefC;}}
		/// <summary>
		/// From two points, (a,b) is the direction rotated by 90 degrees and c makes the first
		/// point satisfy the equation; (0,0) and (1,1) give a=1, b=-1, c=0 before scaling.
		/// </summary>
		public InfiniteLine(double x1,double y1,double x2,double y2) {
			coefA = y2 - y1;
			coefB = x1 - x2;
			coefC = -x1*coefA-y1*coefB;
			Normalize();
		}

		void Normalize() {
			double lineLength = Math.Sqrt(Math.Pow(coefA,2)+Math.Pow(coefB,2));
			// Coincident points give length zero, and the coefficients are then left unscaled.
			if(Math.Abs(lineLength)>Epsilon) {
				coefA /= lineLength;
				coefB /= lineLength;
				coefC /= lineLength;
			}
			//Первый ненулевой коэффициент делаем положительным
			if(coefA < -Epsilon
			     || (Math.Abs(coefA)<Epsilon
			         && coefB < -Epsilon
			         || Math.Abs(coefA)<Epsilon
			         && Math.Abs(coefB)<Epsilon
			         && coefC < -Epsilon
			    )
			) {
				coefA = -coefA;
				coefB = -coefB;
				coefC = -coefC;
			}
		}

		public double Angle() {
			// A is never negative after Normalize, so the result lies in [0, π); with B zero, -A/B
			// is negative infinity and the angle comes out as π/2.
			double res = Math.Atan(-A/B);
			if(res<0)
				res+=Math.PI;
			return res;
		}

		public static double DistanceTo(InfiniteLine _bestSquareLine,double x,double y) {
			// The struct argument is a copy, so normalizing it does not touch the caller's line.
			_bestSquareLine.Normalize();
			return Math.Abs(_bestSquareLine.coefA*x+_bestSquareLine.coefB*y+_bestSquareLine.coefC);
		}
		public static double Evaluate(InfiniteLine _bestSquareLine,double x,double y) {
			_bestSquareLine.Normalize();
			return _bestSquareLine.coefA*x+_bestSquareLine.coefB*y+_bestSquareLine.coefC;
		}
		//Угол нормализован до 180
		public static bool IsNearHorizontal(InfiniteLine line1,double angle) {
			// The angle is converted to degrees; with angle 45 a line at 30° or 160° counts as
			// near horizontal and one at 90° does not.
			return line1.Angle()/(2*Math.PI)*360<=angle||line1.Angle()/(2*Math.PI)*360>=180-angle;
		}
	}

	/// <summary>
	/// Solves for parameters ua and ub along each segment; only crossings strictly inside both
	/// segments count, so touching at an endpoint returns false.
	/// </summary>
	public static bool SegmentsIntersect(Point seg1P1,Point seg1P2,Point seg2P1,Point seg2P2) {
		double x1 = seg1P1.X; double x2 = seg1P2.X;
		double y1 = seg1P1.Y; double y2 = seg1P2.Y;
		double x3 = seg2P1.X; double x4 = seg2P2.X;
		double y3 = seg2P1.Y; double y4 = seg2P2.Y;

		double denom = (y4-y3)*(x2-x1) - (x4-x3)*(y2-y1);
		double nume_a = (x4-x3)*(y1-y3) - (y4-y3)*(x1-x3);
		double nume_b = (x2-x1)*(y1-y3) - (y2-y1)*(x1-x3);

		// double.Epsilon is the smallest positive double, so this branch is taken only when denom
		// is exactly zero.
		if(Math.Abs(denom)<double.Epsilon) {
			if(Math.Abs(nume_a)<double.Epsilon)
				return false;//Коллинеарные
			else
				return false;//Параллельные
		}
		double ua = nume_a/denom;
		if(ua <= 0 || ua >= 1)
			return false;//Пересечение вне отрезка а
		double ub = nume_b/denom;
		if(ub <= 0 || ub >= 1)
			return false;//Пересечение вне отрезка б
		return true;
	}

	/// <summary>
	/// Rotates counter-clockwise in a y-up frame; rotating (1,0) by π/2 about the origin gives
	/// (0,1) up to rounding.
	/// </summary>
	public static Point RotatePoint(Point p,double radAngle,Point pivotPoint) {
		double dx = p.X-pivotPoint.X;
		double dy = p.Y-pivotPoint.Y;

		double x = dx*Math.Cos(radAngle)-dy*Math.Sin(radAngle);
		double y = dx*Math.Sin(radAngle)+dy*Math.Cos(radAngle);

		return new Point(pivotPoint.X+x,pivotPoint.Y+y);
	}

	static bool ArePointsClose(Point p1,Point p2,double pointDistanceEpsilon) {
		return Math.Abs(p1.X-p2.X)<pointDistanceEpsilon&&Math.Abs(p1.Y-p2.Y)<pointDistanceEpsilon;
	}
	static double DotProduct(Vector v1,Vector v2) {
		return v1.X*v2.X+v1.Y*v2.Y;
	}

	static bool AreCollinear(Vector v1,Vector v2,double epsilon) {
		return Math.Abs(Vector.CrossProduct(v1,v2))<epsilon;
	}

	/// <summary>
	/// Intersects segments AB and CD, accepting hits at endpoints within 0.00001; near-parallel
	/// input is split by whether each segment has collapsed to a point.
	/// </summary>
	public static Nullable<Point> IntersectLines(Point A,Point B,Point C,Point D) {
		double denom = (D.Y - C.Y)*(B.X - A.X) - (D.X - C.X)*(B.Y - A.Y);
		double epsilon = 0.00001;
		if(Math.Abs(denom)<epsilon) {
			bool p1Equal = ArePointsClose(A,B,epsilon);
			bool p2Equal = ArePointsClose(C,D,epsilon);
			if(p1Equal&&p2Equal) {
				if(ArePointsClose(A,C,epsilon))
					return A;
				else
					return null;
			} else if(!p1Equal&&!p2Equal) {
				// For two segments on one line, returns the first endpoint found lying within the
				// other segment, checking C, D, A, B in that order.
				if(AreCollinear(C-A,D-C,epsilon)) {
					if(DotProduct(C-A,B-C)>-epsilon)
						return C;
					if(DotProduct(D-A,B-D)>-epsilon)
						return D;
					if(DotProduct(A-C,D-A)>-epsilon)
						return A;
					if(DotProduct(B-C,D-B)>-epsilon)
						return B;
				}
				return null;
			} else if(p1Equal) {
				if(AreCollinear(A-C,D-A,epsilon)&&DotProduct(A-C,D-A)>-epsilon)
					return A;
				return null;
			} else {
				if(AreCollinear(C-A,B-C,epsilon)&&DotProduct(C-A,B-C)>-epsilon)
					return C;
				return null;
			}
		}
		 
		double rTop = (D.X-C.X)*(A.Y-C.Y)-(D.Y-C.Y)*(A.X-C.X);
		double sTop = (B.X-A.X)*(A.Y-C.Y)-(B.Y-A.Y)*(A.X-C.X);
		double r = rTop/denom;
		double s = sTop/denom;
		// r is the position along AB and s along CD, both within [0, 1] up to the tolerance; for
		// A(0,0), B(2,0), C(1,-1), D(1,1), denom is 4, r and s are 0.5, and the result is (1,0).
		if((r > -epsilon)&&(r < 1.00001)&&(s > -epsilon)&&(s<1.00001)) {
			return new Point(A.X+(B.X-A.X)*r,A.Y+(B.Y-A.Y)*r);
		} else
			return null;
	}

	/// <summary>
	/// Tests segment start-end against the quadrilateral edges AB, BC, CD, DA in that order and
	/// returns the first hit, which need not be the one nearest start.
	/// </summary>
	public static Nullable<Point> IntersectPolygonEdges(Point A,Point B,Point C,Point D,Point start,Point end) {
		Nullable<Point> intersection = IntersectLines(start,end,A,B);
		if(intersection!=null)
			return intersection;
		intersection = IntersectLines(start,end,B,C);
		if(intersection!=null)
			return intersection;
		intersection = IntersectLines(start,end,C,D);
		if(intersection!=null)
			return intersection;
		intersection = IntersectLines(start,end,D,A);
		if(intersection!=null)
			return intersection;
		return null;
	}

	/// <summary>
	/// Uses GraphicsPath hit testing, which follows the path's default alternate fill mode.
	/// </summary>
	public static bool IsPointInPolygon(PointF point,IEnumerable<PointF> polygon) {
		GraphicsPath p = new GraphicsPath();
		p.AddPolygon(polygon.Select(pt => new PointF(pt.X,pt.Y)).ToArray());
		return p.IsVisible(new PointF(point.X,point.Y));
	}
}
