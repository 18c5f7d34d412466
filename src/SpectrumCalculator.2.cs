public static class SpectrumCalculator
{
	//Функция вычисления амплитудного спектра
	public static double[] ComputeMagnitudes(double[] x)
	{   //Комплексная матрица
		// Input length must satisfy the transform's power-of-two rule.
		var complexSignal = new System.Numerics.Complex[x.Length];
		//переносим исходные данные в комплексную матрицу
		for (int i = 0; i < x.Length; i++)
		{
			System.Numerics.Complex value = new System.Numerics.Complex(x[i], 0);
			complexSignal[i] = value;
		}
		//Вычислить Фурье преобразование комплекснозначного сигнала
		var spectrum = FastFourierTransform.Transform(complexSignal);
		//Результирующий массив
		var magnitudes = new double[spectrum.Length];
		//Амплитуды, нормированные на длину спектра
		for (int i = 0; i < spectrum.Length; i++)
		{
			// Divided by N, so a constant signal of value 1 gives 1 at bin 0 and 0 elsewhere.
			magnitudes[i] = spectrum[i].Magnitude / spectrum.Length;
		}
		return (magnitudes);
	}
}
