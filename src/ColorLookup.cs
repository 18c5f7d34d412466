using Gardalor.Analysis;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

/// <summary>
/// Класс для сравнения цветов
/// </summary>
public class ColorLookup
{

    public static List<ColorClassification> FineSamples;


    public static List<ColorClassification> CoarseSamples;


    /// <summary>
    /// Indexed [hue / 10, S·100 / 10, V·100 / 10], so 37 × 11 × 11 covers hue 0..360 and saturation
    /// and value 0..100. Cells with no sample in the file stay null.
    /// </summary>
    public static ColorClassification[,,] FineGrid;


    /// <summary>
    /// Indexed [S·100 / 5, V·100 / 5], so 21 × 21 covers saturation and value 0..100 in steps of 5.
    /// Hue is ignored here.
    /// </summary>
    public static ColorClassification[,] CoarseGrid;


    /// <summary>
    /// Находит ближайший цвет в HSV картах
    /// </summary>
    /// <param name="a">Цвет R</param>
    /// <param name="b">Цвет G</param>
    /// <param name="c">Цвет B</param>
    /// <returns></returns>
    public static ColorClassification LookupFineSample(byte a, byte b, byte c)
    {
        // Hue comes back in degrees 0..360, and saturation and value in 0..1. For example, hue
        // 123, S 0.47 and V 0.8 give cell [12, 5, 8]. Math.Round uses banker's rounding, so a
        // value of exactly 25 becomes index 2.
        double hue, saturation, value;
        ColorConverter.RgbToHsv(a, b, c, out hue, out saturation, out value);
        hue = Math.Round(hue / 10.0);
        saturation *= 100.0;
        value *= 100.0;
        saturation = Math.Round(saturation / 10.0);
        value = Math.Round(value / 10.0);
        return FineGrid[(int)hue, (int)saturation, (int)value];
    }

    /// <summary>
    /// Находит ближайший цвет (без учета яркости, только цвет) в HSV картах
    /// </summary>
    /// <param name="a">Цвет R</param>
    /// <param name="b">Цвет G</param>
    /// <param name="c">Цвет B</param>
    /// <returns></returns>
    public static ColorClassification LookupCoarseSample(byte a, byte b, byte c)
    {
        // For example, S 0.47 and V 0.8 give 9.4 → 9 and 16, so the cell is [9, 16]. Hue is read
        // but not used.
        double hue, saturation, value;
        ColorConverter.RgbToHsv(a, b, c, out hue, out saturation, out value);
        saturation *= 100.0;
        value *= 100.0;
        saturation = Math.Round(saturation / 5.0);
        value = Math.Round(value / 5.0);
        return CoarseGrid[(int)saturation, (int)value];
    }


    /// <summary>
    /// Only the third argument is checked. The first two do not affect the result.
    /// </summary>
    public static bool IsDarkLightness(float a, float b, float c)
    {
        return c <= 21.0;
    }

    /// <summary>
    /// Преобразовывает цвет из RGB в HSV
    /// </summary>
    /// <param name="color">Цвет</param>
    /// <param name="hue">RGB.H</param>
    /// <param name="saturation">RGB.S</param>
    /// <param name="value">RGB.V</param>
    public static void ColorToHsv(Color color, out double hue, out double saturation, out double value)
    {
        ColorConverter.RgbToHsv(color.R, color.G, color.B, out hue, out saturation, out value);
    }

    /// <summary>
    /// Собирает отношение между цветами
    /// </summary>
    /// <param name="a">Цвет R</param>
    /// <param name="b">Цвет G</param>
    /// <param name="c">Цвет B</param>
    /// <param name="d">Цвет2 R</param>
    /// <param name="e">Цвет2 G</param>
    /// <param name="f">Цвет2 B</param>
    /// <returns>
    /// Если вернуло 0 - цвета одинаковые
    /// Если вернуло 2 - цвета разные
    /// </returns>
    public static double CompareColorCategories(byte a, byte b, byte c, byte d, byte e, byte f)
    {
        // Saturation and value are
        // snapped to multiples of 10 on a 0..100 scale (0.47 → 50), and hue is snapped to the
        // nearest 10 degrees. This makes them equal to the values stored in FineSamples.
        double firstHue, firstSaturation, firstValue, secondHue, secondSaturation, secondValue;
        ColorToHsv(Color.FromArgb(a, b, c), out firstHue, out firstSaturation, out firstValue);
        ColorToHsv(Color.FromArgb(d, e, f), out secondHue, out secondSaturation, out secondValue);
        firstSaturation = Math.Round(firstSaturation * 10.0) * 10.0;
        secondSaturation = Math.Round(secondSaturation * 10.0) * 10.0;
        firstValue = Math.Round(firstValue * 10.0) * 10.0;
        secondValue = Math.Round(secondValue * 10.0) * 10.0;
        firstHue = Math.Round(firstHue / 10.0) * 10.0;
        secondHue = Math.Round(secondHue / 10.0) * 10.0;
        // First throws InvalidOperationException when no sample has exactly these three values.
        // The comparison is exact on doubles, so the snapping above must match how the samples
        // were written.
        var firstSample = FineSamples.First(x => x.LStar == firstHue && x.AStar == firstSaturation && x.BStar == firstValue);
        var secondSample = FineSamples.First(x => x.LStar == secondHue && x.AStar == secondSaturation && x.BStar == secondValue);
        // Only black, grey, white, blue, green, yellow and red are checked here. Two browns or two
        // violets therefore return 2.
        if ((firstSample.IsBlack && secondSample.IsBlack) || (firstSample.IsGrey && secondSample.IsGrey) || (firstSample.IsWhite && secondSample.IsWhite) || (firstSample.IsBlue && secondSample.IsBlue) || (firstSample.IsGreen && secondSample.IsGreen) || (firstSample.IsYellow && secondSample.IsYellow) || (firstSample.IsRed && secondSample.IsRed))
        {
            return 0.0;
        }
        return 2.0;
    }
    /// <summary>
    /// Проверяет, что цвет относится к хроматической категории (не белый, не черный и не серый)
    /// </summary>
    /// <param name="a">Цветовая категория</param>
    /// <returns></returns>
    public static bool HasChromaticCategory(ColorClassification a)
    {
        return a.IsBlue || a.IsBrown || a.IsGreen || a.IsRed || a.IsViolet || a.IsYellow;
    }



    /// <summary>
    /// Собирает отношение между цветами
    /// </summary>
    /// <returns>
    /// Если вернуло 0 - цвета одинаковые
    /// Если вернуло 1 - цвета не одинаковые
    /// </returns>
    public static double ColorDifferenceScore(byte aR, byte aG, byte aB, byte bR, byte bG, byte bB)
    {
        // Переводим в HSV
        ColorToHsv(Color.FromArgb(aR, aG, aB), out double aH, out double aS, out double aV);
        ColorToHsv(Color.FromArgb(bR, bG, bB), out double bH, out double bS, out double bV);

        // Saturation and value become multiples of 10 on a 0..100 scale. Dividing by 5 further
        // down therefore gives only even CoarseGrid indexes, such as 50 / 5 = 10.
        aS = Math.Round(aS * 10.0) * 10.0;
        bS = Math.Round(bS * 10.0) * 10.0;
        aV = Math.Round(aV * 10.0) * 10.0;
        bV = Math.Round(bV * 10.0) * 10.0;

        aH = Math.Round(aH / 10.0) * 10.0;
        bH = Math.Round(bH / 10.0) * 10.0;

        double saturationGap = Math.Abs(aS - bS);
        double valueGap = Math.Abs(aV - bV);

        // Hues count as near when they are within 15 degrees either way round the circle. For
        // example, 350 and 0 differ by 360 − 350 = 10. The RGB part requires a straight-line
        // distance under 30, since 30² = 900. For example, (100,100,100) against (110,110,110)
        // gives 300.
        if ((Math.Abs(aH - bH) < 15.0 || 360.0 - Math.Abs(aH - bH) < 15.0) && (aR - bR) * (aR - bR) + (aG - bG) * (aG - bG) + (aB - bB) * (aB - bB) < 900)
        {
            return 0.0;
        }
        

        var firstCoarse = CoarseGrid[(int)Math.Round(aS / 5.0), (int)Math.Round(aV / 5.0)];
        var secondCoarse = CoarseGrid[(int)Math.Round(bS / 5.0), (int)Math.Round(bV / 5.0)];
        // A colour counts as chromatic when the coarse cell marks it as none of black, grey, light
        // grey or white.
        bool firstChromatic = !firstCoarse.IsBlack && !firstCoarse.IsGrey && !firstCoarse.IsLightGrey && !firstCoarse.IsWhite;
        bool secondChromatic = !secondCoarse.IsBlack && !secondCoarse.IsGrey && !secondCoarse.IsLightGrey && !secondCoarse.IsWhite;
        
        // Two achromatic colours whose values differ by less than 15 count as the same. This check
        // runs before the neighbour rules below, so for example a grey and a light grey that are
        // close in value still return 0.
        if (!firstChromatic && !secondChromatic && Math.Abs(aV - bV) < 15.0)
        {
            return 0.0;
        }
        // Same-category pairs are checked before the neighbour pairs below. A cell that carries
        // two flags therefore resolves as "same".
        if (firstCoarse.IsWhite && secondCoarse.IsWhite)
        {
            return 0.0;
        }
        if (firstCoarse.IsLightGrey && secondCoarse.IsLightGrey)
        {
            return 0.0;
        }
        if (firstCoarse.IsGrey && secondCoarse.IsGrey)
        {
            return 0.0;
        }
        if (firstCoarse.IsBlack && secondCoarse.IsBlack)
        {
            return 0.0;
        }
        // Neighbouring shades on the white, light grey, grey, black scale count as different. Only
        // these listed orderings of first and second colour are tested. Any other achromatic pair
        // falls through to the next check.
        if (firstCoarse.IsWhite && secondCoarse.IsLightGrey)
        {
            return 1.0;
        }
        if (firstCoarse.IsLightGrey && (secondCoarse.IsWhite || secondCoarse.IsGrey))
        {
            return 1.0;
        }
        if (firstCoarse.IsGrey && (secondCoarse.IsLightGrey || secondCoarse.IsBlack))
        {
            return 1.0;
        }
        if (firstCoarse.IsBlack && secondCoarse.IsGrey)
        {
            return 1.0;
        }
        if (!firstChromatic && !secondChromatic)
        {
            return 1.0;
        }
        // A chromatic colour and an achromatic colour are always different.
        if (firstChromatic != secondChromatic)
        {
            return 1.0;
        }
        // This uses the plain hue difference without wrap-around. saturationGap + valueGap is the summed
        // saturation and value gap on the 0..100 scale.
        if (Math.Abs(aH - bH) < 20.0 && saturationGap + valueGap < 90.0)
        {
            return 0.0;
        }
        // Hue / 10 gives 0..36 and S or V / 10 gives 0..10, matching the FineGrid dimensions.
        var firstFine = FineGrid[(int)Math.Round(aH / 10.0), (int)Math.Round(aS / 10.0), (int)Math.Round(aV / 10.0)];
        var secondFine = FineGrid[(int)Math.Round(bH / 10.0), (int)Math.Round(bS / 10.0), (int)Math.Round(bV / 10.0)];
        if ((firstFine.IsBlue && secondFine.IsBlue) || (firstFine.IsGreen && secondFine.IsGreen) || (firstFine.IsYellow && secondFine.IsYellow) || (firstFine.IsRed && secondFine.IsRed) || (firstFine.IsViolet && secondFine.IsViolet) || (firstFine.IsBrown && secondFine.IsBrown))
        {
            return 0.0;
        }
        return 1.0;
    }

    /// <summary>
    /// Проверяет, что два цвета принадлежат одной цветовой категории
    /// </summary>
    /// <param name="classification">Цветовая категория</param>
    /// <param name="cluster">Кластер цвета</param>
    /// <returns></returns>
    public static bool MatchesCluster(ColorClassification classification, ColorCluster cluster)
    {
        // Only the chromatic flags are tested. A black, white or grey classification never matches
        // a cluster.
        if (classification.IsBlue && (cluster.Color & ClusterColor.IsBlue) != 0)
        {
            return true;
        }
        if (classification.IsBrown && (cluster.Color & ClusterColor.IsBrown) != 0)
        {
            return true;
        }
        if (classification.IsGreen && (cluster.Color & ClusterColor.IsGreen) != 0)
        {
            return true;
        }
        if (classification.IsRed && (cluster.Color & ClusterColor.IsRed) != 0)
        {
            return true;
        }
        if (classification.IsViolet && (cluster.Color & ClusterColor.IsViolet) != 0)
        {
            return true;
        }
        if (classification.IsYellow && (cluster.Color & ClusterColor.IsYellow) != 0)
        {
            return true;
        }
        return false;
    }

    public static bool IsBlackAt(byte a, byte b, byte c)
    {
        double lightness, aStar, bStar;
        // The first output is the hue and is not used. The second and third are saturation and
        // value, which get snapped to multiples of 5 to match CoarseSamples. First throws when
        // nothing matches.
        ColorConverter.RgbToHsv(a, b, c, out lightness, out aStar, out bStar);
        aStar *= 100.0;
        bStar *= 100.0;
        aStar = Math.Round(aStar / 5.0) * 5.0;
        bStar = Math.Round(bStar / 5.0) * 5.0;
        return CoarseSamples.First(x => x.AStar == aStar && x.BStar == bStar).IsBlack;
    }

    /// <summary>
    /// Создаёт цветовую категорию
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    private static ColorCategory ToColorCategory(ColorClassification a)
    {
        ColorCategory category = ColorCategory.IsBlack;
        if (a.IsBlack)
        {
            category |= ColorCategory.IsBlack;
        }
        if (a.IsBlue)
        {
            category |= ColorCategory.IsBlue;
        }
        if (a.IsBrown)
        {
            category |= ColorCategory.IsBrown;
        }
        if (a.IsGreen)
        {
            category |= ColorCategory.IsGreen;
        }
        if (a.IsGrey)
        {
            category |= ColorCategory.IsGrey;
        }
        if (a.IsLightGrey)
        {
            category |= ColorCategory.IsLightGrey;
        }
        if (a.IsRed)
        {
            category |= ColorCategory.IsRed;
        }
        if (a.IsViolet)
        {
            category |= ColorCategory.IsViolet;
        }
        if (a.IsWhite)
        {
            category |= ColorCategory.IsWhite;
        }
        if (a.IsYellow)
        {
            category |= ColorCategory.IsYellow;
        }
        return category;
    }


    /// <summary>
    /// Must run before any lookup, because every lookup reads these static fields. A later sample
    /// that rounds to the same cell overwrites the earlier one. A read failure is logged and then
    /// rethrown, so the caller still sees it.
    /// </summary>
    public static void LoadColorMaps()
    {
        try
        {
            FineSamples = ColorClassification.LoadFromFile(Path.Combine(AppEnvironment.ExecutableDirectory, ColorClassifier.AnalysisFolder, "newcolorsmap2.bin"));
            FineGrid = new ColorClassification[37, 11, 11];
            foreach (var item in FineSamples)
            {
                // The stored LStar, AStar and BStar hold hue, S·100 and V·100. For example, the
                // sample (123, 47, 80) goes to cell [12, 5, 8].
                var hueIndex = (int)Math.Round(item.LStar / 10.0);
                var saturationIndex = (int)Math.Round(item.AStar / 10.0);
                var valueIndex = (int)Math.Round(item.BStar / 10.0);
                FineGrid[hueIndex, saturationIndex, valueIndex] = item;
            }
            CoarseSamples = ColorClassification.LoadFromFile(Path.Combine(AppEnvironment.ExecutableDirectory, ColorClassifier.AnalysisFolder, "newcolorsmapBWG.bin"));
            CoarseGrid = new ColorClassification[21, 21];
            foreach (var item2 in CoarseSamples)
            {
                // For example, AStar 47 and BStar 80 give cell [9, 16]. A value of 47.5 would
                // round to 48 / 5 = 9.5, which becomes 10 under banker's rounding.
                int saturationIndex2 = (int)Math.Round(item2.AStar / 5.0);
                var valueIndex2 = (int)Math.Round(item2.BStar / 5.0);
                CoarseGrid[saturationIndex2, valueIndex2] = item2;
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Не удалось прочитать файл сравнения цветов");
            throw;
        }
    }

    /// <summary>
    /// Нелинейное преобразование
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    private static double LinearizeSrgb(double a)
    {
        // This is the sRGB transfer curve. Below 0.04045 it is linear, and above that it is a 2.4
        // power with an offset.
        if (a <= 0.04045)
        {
            return a / 12.92;
        }
        return Math.Pow((a + 0.055) / 1.055, 2.4);
    }

    /// <summary>
    /// Преобразовывает цвет RGB в ХУZ
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <param name="c"></param>
    /// <param name="d"></param>
    /// <param name="e"></param>
    /// <param name="f"></param>
    public static void RgbToXyz(byte a, byte b, byte c, out double d, out double e, out double f, byte g = 0)
    {
        double[,] array = new double[3, 3];
        // g selects the working space. With 0, the sRGB matrix is used with the curve above. With
        // 1, another matrix is used with a plain 2.2 power. Any other g leaves the matrix zero, so
        // X, Y and Z all become 0.
        switch (g)
        {
            default:
            {
                array[0, 0] = array[0, 1] = array[0, 2] = 0;
                array[1, 0] = array[1, 1] = array[1, 2] = 0;
                array[2, 0] = array[2, 1] = array[2, 2] = 0;
                break;
            }
            case 1:
            {
                array[0, 0] = 0.430619;
                array[0, 1] = 0.3415419;
                array[0, 2] = 0.1783091;
                array[1, 0] = 0.2220379;
                array[1, 1] = 0.7066384;
                array[1, 2] = 0.0713236;
                array[2, 0] = 0.0201853;
                array[2, 1] = 0.1295504;
                array[2, 2] = 0.9390944;
                break;
            }
            case 0:
            {
                array[0, 0] = 0.4124564;
                array[0, 1] = 0.3575761;
                array[0, 2] = 0.1804375;
                array[1, 0] = 0.2126729;
                array[1, 1] = 0.7151522;
                array[1, 2] = 0.072175;
                array[2, 0] = 0.0193339;
                array[2, 1] = 0.119192;
                array[2, 2] = 0.9503041;
                break;
            }
        }
        double red = a / 255.0;
        double green = b / 255.0;
        double blue = c / 255.0;
        if (g == 0)
        {
            red = LinearizeSrgb(red);
            green = LinearizeSrgb(green);
            blue = LinearizeSrgb(blue);
        }
        else if (g == 1)
        {
            red = Math.Pow(red, 2.2);
            green = Math.Pow(green, 2.2);
            blue = Math.Pow(blue, 2.2);
        }
        d = red * array[0, 0] + green * array[0, 1] + blue * array[0, 2];
        e = red * array[1, 0] + green * array[1, 1] + blue * array[1, 2];
        f = red * array[2, 0] + green * array[2, 1] + blue * array[2, 2];
    }

    /// <summary>
    /// Нелинейное преобразование
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    private static double LabTransform(double a)
    {
        // 0.008856 and 903.3 are the CIE epsilon and kappa. The linear branch keeps the curve
        // finite and continuous near black.
        if (a > 0.008856)
        {
            return Math.Pow(a, 1.0 / 3.0);
        }
        return (903.3 * a + 16.0) / 116.0;
    }

    /// <summary>
    /// Преобразовывает цвет из XYZ в LAB
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    /// <param name="l"></param>
    /// <param name="a"></param>
    /// <param name="b"></param>
    public static void XyzToLab(double x, double y, double z, out double l, out double a, out double b, byte g = 0)
    {
        double xn, yn, zn;
        // g 0 and g 1 use the same D65 white point. Other g values divide by 1.
        switch (g)
        {
            case 0:
                {
                    xn = 0.95047;
                    yn = 1.0;
                    zn = 1.08883;
                    break;
                }
            case 1:
                {
                    xn = 0.95047;
                    yn = 1.0;
                    zn = 1.08883;
                    break;
                }
            default:
                {
                    double unitWhite = 1.0;
                    zn = unitWhite;
                    yn = unitWhite;
                    xn = unitWhite;
                    break;
                }
        }
        double fx = LabTransform(x / xn);
        double fy = LabTransform(y / yn);
        double fz = LabTransform(z / zn);
        // L ranges from 0 for black to 100 for the white point. For example, Y = 1 gives fy = 1,
        // so L = 100.
        l = 116.0 * fy - 16.0;
        a = 500.0 * (fx - fy);
        b = 200.0 * (fy - fz);
    }

    /// <summary>
    /// Преобразовывает цвет RGB в LAB
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <param name="c"></param>
    /// <param name="d"></param>
    /// <param name="e"></param>
    /// <param name="f"></param>
    public static void RgbToLab(byte a, byte b, byte c, out double d, out double e, out double f, byte g = 0)
    {
        double X, Y, Z;
        RgbToXyz(a, b, c, out X, out Y, out Z, g);
        XyzToLab(X, Y, Z, out d, out e, out f, g);
    }

    /// <summary>
    /// Отличие между разными цветами, на основе CIEDE2000
    /// </summary>
    /// <param name="a">Цвет 1   L</param>
    /// <param name="b">Цвет 1   A</param>
    /// <param name="c">Цвет 1   B</param>
    /// <param name="d">Цвет 2   L</param>
    /// <param name="e">Цвет 2   A</param>
    /// <param name="f">Цвет 2  B</param>
    public static double CalculateDeltaE2000(double a, double b, double c, double d, double e, double f)
    {
        double meanL = (a + d) / 2.0;
        double c1 = Math.Sqrt(b * b + c * c);
        double c2 = Math.Sqrt(e * e + f * f);
        // 6.103515625E+09 is 25 to the power 7. This factor stretches the a axis for low-chroma
        // colours by up to 1.5.
        double meanC7 = Math.Pow((c1 + c2) / 2.0, 7.0);
        double gFactor = 1.0 + (1.0 - Math.Sqrt(meanC7 / (meanC7 + 6.103515625E+09))) / 2.0;
        double a1Prime = b * gFactor;
        double a2Prime = e * gFactor;
        double c1Prime = Math.Sqrt(a1Prime * a1Prime + c * c);
        double c2Prime = Math.Sqrt(a2Prime * a2Prime + f * f);
        double meanCPrime = (c1Prime + c2Prime) / 2.0;
        // Hue angles are kept in radians within 0..2π. For example, a negative Atan2 result of
        // −π/2 becomes 3π/2.
        double h1Prime = Math.Atan2(c, a1Prime);
        if (h1Prime < 0.0)
        {
            h1Prime += Math.PI * 2.0;
        }
        double h2Prime = Math.Atan2(f, a2Prime);
        if (h2Prime < 0.0)
        {
            h2Prime += Math.PI * 2.0;
        }
        double meanHPrime;
        // When the two hues lie more than π apart, their mean is taken the short way round the
        // circle.
        if (Math.Abs(h1Prime - h2Prime) > Math.PI)
        {
            meanHPrime = (h1Prime + h2Prime + Math.PI * 2.0) / 2.0;
        }
        else
        {
            meanHPrime = (h1Prime + h2Prime) / 2.0;
        }
        double t = 1.0 - 0.17 * Math.Cos(meanHPrime - Math.PI / 6.0) + 0.24 * Math.Cos(2.0 * meanHPrime) + 0.32 * Math.Cos(3.0 * meanHPrime + Math.PI / 30.0) - 0.2 * Math.Cos(4.0 * meanHPrime - 63.0 * Math.PI / 180.0);
        double deltaHueAngle;
        // The hue difference is wrapped into −π..π, so that 350 degrees and 10 degrees differ by
        // 20 degrees rather than 340.
        if (Math.Abs(h2Prime - h1Prime) <= Math.PI)
        {
            deltaHueAngle = h2Prime - h1Prime;
        }
        else if (h2Prime <= h1Prime)
        {
            deltaHueAngle = h2Prime - h1Prime + Math.PI * 2.0;
        }
        else
        {
            deltaHueAngle = h2Prime - h1Prime - Math.PI * 2.0;
        }
        double deltaLPrime = d - a;
        double deltaCPrime = c2Prime - c1Prime;
        double deltaHPrime = 2.0 * Math.Sqrt(c1Prime * c2Prime) * Math.Sin(deltaHueAngle / 2.0);
        double term = (meanL - 50.0) * (meanL - 50.0);
        double sL = 1.0 + 0.015 * term / Math.Sqrt(20.0 + term);
        double sC = 1.0 + 0.045 * meanCPrime;
        double sH = 1.0 + 0.015 * meanCPrime * t;
        // 275 and 25 degrees are converted to radians so they match meanHPrime. deltaTheta is the rotation
        // angle, which peaks at 30 degrees near the blue hues.
        term = (meanHPrime - 275.0 * Math.PI / 180.0) / (25.0 * Math.PI / 180.0);
        double deltaTheta = Math.Exp((0.0 - term) * term) * Math.PI / 6.0;
        double meanCPrime7 = Math.Pow(meanCPrime, 7.0);
        double rC = 2.0 * Math.Sqrt(meanCPrime7 / (meanCPrime7 + 6.103515625E+09));
        double rT = (0.0 - rC) * Math.Sin(2.0 * deltaTheta);
        // These are the lightness, chroma and hue weights, all fixed at 1.
        double lightnessTerm = 1.0;
        double chromaTerm = 1.0;
        double hueTerm = 1.0;
        lightnessTerm = deltaLPrime / (lightnessTerm * sL);
        chromaTerm = deltaCPrime / (chromaTerm * sC);
        hueTerm = deltaHPrime / (hueTerm * sH);
        // Identical inputs give 0. The result grows with perceived difference.
        return Math.Sqrt(lightnessTerm * lightnessTerm + chromaTerm * chromaTerm + hueTerm * hueTerm + rT * chromaTerm * hueTerm);
    }

    /// <summary>
    /// Отличие между разными цветами, на основе CIEDE2000
    /// </summary>
    /// <param name="a">Цвет 1   R</param>
    /// <param name="b">Цвет 1   G</param>
    /// <param name="c">Цвет 1   B</param>
    /// <param name="d">Цвет 2   R</param>
    /// <param name="e">Цвет 2   G</param>
    /// <param name="f">Цвет 2  B</param>
    public static double ColorDifference(byte a, byte b, byte c, byte d, byte e, byte f, byte g = 0)
    {
        double L, A, B;
        RgbToLab(a, b, c, out L, out A, out B, g);
        double L2, A2, B2;
        RgbToLab(d, e, f, out L2, out A2, out B2, g);
        return CalculateDeltaE2000(L, A, B, L2, A2, B2);
    }

    /// <summary>
    /// Проверяет, что цвета равны
    /// </summary>
    /// <param name="R1">Цвет 1   R</param>
    /// <param name="G1">Цвет 1   G</param>
    /// <param name="B1">Цвет 1   B</param>
    /// <param name="R2">Цвет 2   R</param>
    /// <param name="G2">Цвет 2   G</param>
    /// <param name="B2">Цвет 2  B</param>
    /// <returns></returns>
    public static bool IsCloseColor(double R1, double G1, double B1, double R2, double G2, double B2)
    {
        // The double inputs are cast to byte. Only values 0..255 keep their meaning, and fractions
        // are truncated. A difference below 15 counts as close.
        return 15.0 > ColorDifference((byte)R1, (byte)G1, (byte)B1, (byte)R2, (byte)G2, (byte)B2, 0);
    }

    /// <summary>
    /// Проверяет, что цвета очень сильно равны
    /// </summary>
    /// <param name="R1">Цвет 1   R</param>
    /// <param name="G1">Цвет 1   G</param>
    /// <param name="B1">Цвет 1   B</param>
    /// <param name="R2">Цвет 2   R</param>
    /// <param name="G2">Цвет 2   G</param>
    /// <param name="B2">Цвет 2  B</param>
    /// <returns></returns>
    public static bool IsVeryCloseColor(double R1, double G1, double B1, double R2, double G2, double B2)
    {
        // This uses the same byte casts as above with a stricter bound, where a difference below 7
        // counts as very close.
        return 7.0 > ColorDifference((byte)R1, (byte)G1, (byte)B1, (byte)R2, (byte)G2, (byte)B2, 0);
    }

    /// <summary>
    /// This overload always uses the sRGB path, with g = 0.
    /// </summary>
    public static double ColorDifference(byte a, byte b, byte c, byte d, byte e, byte f)
    {
        return ColorDifference(a, b, c, d, e, f, 0);
    }
}
