/*
 * Derives wet-bulb temperature, dew point and enthalpy from a temperature and a relative humidity.
 * Wet bulb is a direct fit of both inputs, while dew point and enthalpy go through saturation
 * pressure and then the vapour pressure scaled from it.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorviRen.Helpers
{
	public static class GlobalHelper
	{
        public static (double dWETBulbTemperatureDegsC, double dDewbulbTemperatureDegsC, double dEnthalpyBTULb) CalculateWetDewAndEnthalpy
            (double temp, double humidity)

        {
            double elevation = 1;
            // The pressure depends only on the fixed elevation above, so it is the same on every
            // call.
            double atmP = 101325 * Math.Pow((1 - 2.25577e-05 * (elevation)), 5.2559);
            double wetb = temp * Math.Atan(0.151977 * Math.Pow(humidity + 8.313659, 0.5)) + Math.Atan(temp + humidity) - Math.Atan(humidity - 1.676331) + 0.00391838 * Math.Pow(humidity, 1.5) * Math.Atan(0.023101 * humidity) - 4.686035d;

            double Tk = temp + 273.15;
            double Tk2 = Math.Pow(Tk, 2);
            double Tk3 = Math.Pow(Tk, 3);
            double lnT = Math.Log(Tk);
            double Ps;
            // The sign of temp picks one of two exponential fits, and exactly 0 takes the second.
            if (temp > 0)
            {
                Ps = Math.Exp(-5800.2206 / Tk + 1.3914993 + -0.048640239 * Tk + 4.1764768e-05 * Tk2 + -1.4452093e-08 * Tk3 + 6.5459673 * lnT);
            }
            else
            {
                Ps = Math.Exp(-5674.5359 / Tk + 6.3925247 + -0.009677843 * Tk + 6.2215701e-07 * Tk2 + 2.0747825e-09 * Tk3 + -9.484024e-13 * Math.Pow(Tk, 4) + 4.1635019 * lnT);
            }
            // humidity is read as a percent, so 50 halves Ps.
            double Pv = Ps * humidity / 100;
            double lnPv = Math.Log(Pv / 1000);
            double lnPv2 = Math.Pow(lnPv, 2);
            double lnPv3 = Math.Pow(lnPv, 3);

            double dpPart1 = 6.54 + 14.526 * lnPv + 0.7389 * lnPv2 + 0.09486 * lnPv3 + 0.4569 * Math.Pow(Pv / 1000, 0.1984);
            double dptemp;
            // A negative first result falls back to the shorter quadratic in lnPv.
            if (dpPart1 < 0)
            {
                dptemp = 6.09 + 12.608 * lnPv + 0.4959 * lnPv2;
            }
            else
            {
                dptemp = dpPart1;
            }

            // Subtracting Pv from atmP makes the ratio grow as Pv nears atmP.
            double ws = 0.62198 * Pv / (atmP - Pv);
            double h = (1.006 * temp + ws * (2501 + 1.805 * temp)) / 2.326 + 7.686;

            return (wetb, dptemp, h);
        }
    }
}
