/*
 * Computes the CIEDE2000 colour difference between two L*a*b* colours, reading X as lightness, Y
 * as a and Z as b. The single public method works in the standard's stages: it stretches a by a
 * chroma-dependent factor, derives chroma and hue for each colour, and takes differences and means
 * with hue wrap-around handled. It then combines them through weighting functions and a rotation
 * term. The three static weights are shared by every call and divide the lightness, chroma and hue
 * terms.
 */
using System;

public static class ColorDifferenceCalculator
{
    /// <summary>
    /// These weights are mutable and process-wide, so changing one changes every later result. A
    /// weight of 0 makes the matching division give infinity or NaN instead of throwing.
    /// </summary>
    public static double LightnessWeight = 1.0;
    public static double ChromaWeight = 1.0;
    public static double HueWeight = 1.0;

    /// <summary>
    /// Returns 0 when c1 and c2 are equal, because every difference and the product term then
    /// vanish.
    /// </summary>
    public static double CalculateDeltaE2000(Vector3D c1,
                                                               Vector3D c2)
    {
        // Equation numbers in this function reference
        // those given in the paper.

        double theSaturationPrime1 = Math.Sqrt((c1.Y * c1.Y) + 
                                                                 (c1.Z * c1.Z));
        double theSaturationPrime2 = Math.Sqrt((c2.Y * c2.Y) + 
                                                                 (c2.Z * c2.Z));

        // Equation 2.
        double thePowFn = Math.Pow((theSaturationPrime1 + theSaturationPrime2) / 2.0,
                                                    7.0);
        // 6103515625 is 25^7, so this factor is 0.5 for grey pairs and falls toward 0 as mean
        // chroma grows. At mean chroma 25 the ratio is 0.5, giving 0.5 * (1 - 0.707) ≈ 0.146.
        double threeTwenty5Fn = 0.5 * (1 - Math.Sqrt(thePowFn / 
                                                         (thePowFn + 6103515625.0)));
        // Only a is stretched by the factor and b is used unchanged, so a colour with a = 0 keeps
        // a' = 0.
        double aPrime1 = (1.0 + threeTwenty5Fn) * c1.Y;
        double aPrime2 = (1.0 + threeTwenty5Fn) * c2.Y;

        // Equation 5. The above two lines comprise equation 4.
        double saturationPrime1 = Math.Sqrt(aPrime1 * aPrime1 + 
                                                              c1.Z * c1.Z);

        double saturationPrime2 = Math.Sqrt(aPrime2 * aPrime2 + 
                                                              c2.Z * c2.Z);

        // Equations 6-10.
        double theHuePrime1 = (Math.Atan2(c1.Z, aPrime1) * 180.0 / Math.PI + 360.0) % 360.0;
        // Atan2 gives -180..180 degrees for both hues, and adding 360 then taking the remainder
        // maps the result into [0, 360). For example, -90 becomes 270.
        double theHuePrime2 = (Math.Atan2(c2.Z, aPrime2) * 180.0 / Math.PI + 360.0) % 360.0;
        double deltaLightnessPrime = c2.X - c1.X;
        double deltaSaturationPrime = saturationPrime2 - saturationPrime1;
        double absHuePrimes = Math.Abs(theHuePrime1 - theHuePrime2);

        double deltaHuePrime;
        // When either chroma is zero the hue has no meaning, so the hue difference is taken as 0.
        if (saturationPrime1 * saturationPrime2 == 0)
        {
            deltaHuePrime = 0;
        }
        else if (absHuePrimes <= 180)
        {
            deltaHuePrime = theHuePrime2 - theHuePrime1;
        }
        else if ((absHuePrimes > 180) && (theHuePrime2 <= theHuePrime1))

        {
            // This branch wraps across 0/360. With hue1 350 and hue2 10 the gap is 340, so the
            // delta is 10 - 350 + 360 = 20.
            deltaHuePrime = theHuePrime2 - theHuePrime1 + 360;
        }
        else // (absHuePrimes > 180) && (theHuePrime2 > theHuePrime1)
        {
            // This is the mirror case: hue1 10 and hue2 350 give 350 - 10 - 360 = -20.
            deltaHuePrime = theHuePrime2 - theHuePrime1 - 360;
        }

        // Equation 11
        double deltaPrimeHue = 2.0 * Math.Sqrt(saturationPrime1 * saturationPrime2) * 
                                       Math.Sin(deltaHuePrime * Math.PI / 360.0);

        // Equations 12-15.
        double meanLightness = (c1.X + c2.X) / 2.0;
        double meanSaturationPrime = (saturationPrime1 + saturationPrime2) / 2.0;
        double meanHuePrime;

        // The zero-chroma rule applies here too, and any zero chroma sets the mean hue to 0.
        if (saturationPrime1 * saturationPrime2 == 0)
        {
            meanHuePrime = 0;
        }
        else if (absHuePrimes <= 180)
        {
            meanHuePrime = (theHuePrime1 + theHuePrime2) / 2.0;
        }
        else if ((absHuePrimes > 180) && (theHuePrime1 + theHuePrime2 < 360))
        {
            // Averages the short way round. Hues 300 and 20 differ by 280 and sum to 320, below
            // 360, so (320 + 360) / 2 = 340.
            meanHuePrime = (theHuePrime1 + theHuePrime2 + 360) / 2.0;
        }
        else // (absHuePrimes > 180) && (theHuePrime1 + theHuePrime2 >= 360)
        {
            // Hues 350 and 10 sum to 360, so they land here, and (360 - 360) / 2 = 0.
            meanHuePrime = (theHuePrime1 + theHuePrime2 - 360) / 2.0;
        }

        // Equation 16.
        double tempLightness = meanLightness - 50.0;
        // This is the squared distance of mean lightness from 50. At mean lightness 50 it is 0,
        // and plTerm is exactly 1.
        double plSquared = tempLightness * tempLightness;

        // Equations 17 and 18.
        double T = 1 - 0.17 * Math.Cos(degToRads(meanHuePrime - 30)) +
                            0.24 * Math.Cos(degToRads(2.0 * meanHuePrime)) +
                            0.32 * Math.Cos(degToRads(3.0 * meanHuePrime + 6.0)) -
                            0.20 * Math.Cos(degToRads(4.0 * meanHuePrime - 63.0));
        
        // RT and deltaTheta make the rotation peak near hue 275. At 275, RT is 0 and deltaTheta is
        // 30. At 325, RT is 4 and deltaTheta ≈ 30 * e^-4 ≈ 0.55.
        double RT = (meanHuePrime - 275.0) / 25.0;
        RT *= RT;
        double deltaTheta = 30.0 * Math.Exp(-RT);

        // Equations 19 and 20.
        double temp7 = Math.Pow(meanSaturationPrime, 7.0);
        // RC rises from 0 for grey toward 2 at high chroma, using the same 25^7 constant as the
        // a-stretch factor.
        double RC = 2.0 * Math.Sqrt(temp7 / (temp7 + 6103515625.0));

        // Equation 21.
        double plTerm = 1.0 + (0.015 * plSquared / Math.Sqrt(20.0 + plSquared));

        // Equation 22.
        double pcTerm = 1 + 0.045 * meanSaturationPrime;

        // Equation 23.
        double phTerm = 1.0 + 0.015 * T * meanSaturationPrime;

        // Equation 24.
        double rTTerm = -Math.Sin(degToRads(2.0 * deltaTheta)) * RC;

        // The triple and final product of Equation 7.
        // Note that all triples ( e.g. deltaLightnessPrime / (plTerm * LightnessWeight) )
        // are dimensionless, as they must be for type consistency.
        double double1 = deltaLightnessPrime / (plTerm * LightnessWeight);
        double double2 = deltaSaturationPrime / (pcTerm * ChromaWeight);
        // The hue term uses 2 * sqrt(C1' * C2') * sin(Δh' / 2). Multiplying degrees by π / 360
        // halves the angle while converting it to radians.
        double double3 = deltaPrimeHue / (phTerm * HueWeight);

        // The last term couples the chroma and hue differences. It is the only term that can be
        // negative.
        return Math.Sqrt(double1 * double1 +
                                    double2 * double2 +
                                    double3 * double3 +
                                    rTTerm * double2 * double3);
    }

    /// <summary>
    /// Converts degrees to radians, because Math.Cos and Math.Sin take radians.
    /// </summary>
    private static double degToRads(double val)
    {
        return val * Math.PI / 180.0;
    }
}
