using System;
using System.Numerics;

/* Класс, реализующий преобразование Фурье
 * во временной и частотной области
 * */
public class FastFourierTransform
{
	// Поворотный коэффициент
	private static Complex TwiddleFactor(int lhs, int N)
	{
		// Для того, чтобы получить на выходе
		// 1 или 0 при больших значениях lhs
		if (lhs % N == 0)
			return Complex.One;

		// Example: lhs 1, N 4 gives angle -π/2, factor -i.
		var angle = -2 * Math.PI * lhs / N;
		return (new Complex(Math.Cos(angle),
							 Math.Sin(angle)));
	}



	// Вычисление преобразования Фурье с основанием 2 
	public static Complex[] Transform(Complex[] source)
	{
		// Recursive radix-2 transform: length must be a power of two and at least 2; other lengths
		// lose samples or fail on an odd split, and length 1 or 0 recurses without end.
		var length = source.Length;
		Complex[] result;
		if (length == 2)
		{
			// Если исходный массив отсчетов 2 элемента
			// То спектр занимает 2 точки 
			result = new Complex[2];
			result[0] = source[0] + source[1];
			result[1] = source[0] - source[1];
		}
		else
		{
			// Разделение на чётные и нечётные отсчёты
			// и объединение их спектров

			Complex[] even = new Complex[length / 2];
			Complex[] odd = new Complex[length / 2];
			for (int i = 0; i < length / 2; i++)
			{
				even[i] = source[2 * i];
				odd[i] = source[2 * i + 1];
			}
			var evenSpectrum = Transform(even);
			var oddSpectrum = Transform(odd);

			result = new Complex[length];
			for (int i = 0; i < length / 2; i++)
			{
				result[i] = evenSpectrum[i] + TwiddleFactor(i, length) * oddSpectrum[i];
				// Butterfly: the same factor with opposite sign gives the upper half, since
				// W(i+N/2) = -W(i).
				result[i + length / 2] = evenSpectrum[i] - TwiddleFactor(i, length) * oddSpectrum[i];
			}
		}
		return result;
	}


	/* Перестановка половин
	 * массива спектра */
	public static Complex[] SwapHalves(Complex[] source)
	{

		// Moves the zero-frequency bin to the centre. For an odd length the last element stays
		// default zero.
		int length = source.Length;
		Complex[] result = new Complex[length];

		/* Делим пополам спектральные компоненты
		 * и меняем местами */
		for (int i = 0; i < length / 2; i++)
		{
			// Перемешиваем спектральные коэффициенты

			result[i] = source[length / 2 + i];
			result[length / 2 + i] = source[i];
		}
		return result;
	}

}
