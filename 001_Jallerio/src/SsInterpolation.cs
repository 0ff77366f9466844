/// <summary>
/// Static interpolation helpers for animation keyframes. Linear, Hermite and Bezier evaluate a
/// curve at a normalized time, and Interpolate picks one of them from the curve type.
/// InterpolateKeyValue is the entry point for two keys. It turns an absolute frame time into a 0–1
/// weight, then either uses the value's own SsInterpolatable implementation or converts both values
/// to float and goes through Interpolate. The int overloads convert to float, compute, and truncate
/// the result.
/// </summary>
public class SsInterpolation
{
    public SsInterpolation()
    {
    }

    /// <summary>
    ///線形補完計算.
    /// </summary>
    /// <returns>The linear.</returns>
    /// <param name="cur">Current.</param>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
    public static float Linear(float cur, float start, float end)
    {
        // cur is a 0–1 weight that is not clamped. For example, cur 0.25 from 10 to 20 gives 12.5,
        // and cur 1.5 extrapolates to 25.
        return start + (end - start) * cur;
    }

    /// <summary>
    /// 線形補完計算.
    /// </summary>
    /// <returns>流.</returns>
    /// <param name="cur">カレント.</param>
    /// <param name="istart">始める.</param>
    /// <param name="iend">終わり.</param>
    public static int Linear(float cur, int istart, int iend)
    {
        float start = istart;
        float end = iend;

        // The cast truncates toward zero. For example, 0.25 from 0 to 5 gives 1.25, which becomes
        // 1; 0.25 from 0 to -5 gives -1.25, which becomes -1.
        return (int)(start + (end - start) * cur);
    }

    /// <summary>
    /// エルミート補完計算.
    /// </summary>
    /// <returns>エルミート.</returns>
    /// <param name="fTime">F time.</param>
    /// <param name="fStartV">F start v.</param>
    /// <param name="fEndV">F end v.</param>
    /// <param name="fSParamV">F S param v.</param>
    /// <param name="fEParamV">F E param v.</param>
    public static float Hermite(float fTime, float fStartV, float fEndV, float fSParamV, float fEParamV)
    {
        //始点と終点
        float fTrueTime = fTime;
        if (fTrueTime > 1.0f)
        {
            fTrueTime = 1.0f;
        }
        if (fTrueTime < 0.0f)
        {
            fTrueTime = 0.0f;
        }
        // The cubic Hermite basis is evaluated on fTime. The tangents are fSParamV - fStartV and
        // fEParamV - fEndV, so the params act as values relative to each endpoint. At t 0 the
        // result is fStartV, and at t 1 it is fEndV.
        float t = fTime;
        float t2 = t * t;
        float t3 = t2 * t;

        float fResult = ((2.0f * t3 - 3.0f * t2 + 1.0f) * fStartV)
                        + ((-2.0f * t3 + 3.0f * t2) * fEndV)
                        + ((t3 - 2.0f * t2 + t) * (fSParamV - fStartV))
                        + ((t3 - t2) * (fEParamV - fEndV));

        return fResult;
    }

    /// <summary>
    /// エルミート補間計算.
    /// </summary>
    /// <returns>エルミート.</returns>
    /// <param name="fTime">F time.</param>
    /// <param name="fStartV">F開始V.</param>
    /// <param name="fEndV">F終場V.</param>
    /// <param name="fSParamV">F SのパラメーターV.</param>
    /// <param name="fEParamV">F EのパラメータV.</param>
    public static int Hermite(float fTime, int fStartV, int fEndV, float fSParamV, float fEParamV)
    {
        return (int)Hermite(fTime	//始点と終点
            , (float)fStartV
            , (float)fEndV
            , fSParamV
            , fEParamV);
    }

    /// <summary>
    /// ベジェ補完計算.
    /// </summary>
    /// <returns>ベジエ.</returns>
    /// <param name="fTime">F time.</param>
    /// <param name="fStartT">F開始t.</param>
    /// <param name="fStartV">F開始V.</param>
    /// <param name="fEndT">FエンドT.</param>
    /// <param name="fEndV">FエンドV.</param>
    /// <param name="fSParamT">FのSのパラメータt.</param>
    /// <param name="fSParamV">F S のパラメータ.</param>
    /// <param name="fEParamT">FのEのパラメータt.</param>
    /// <param name="fEParamV">F Eのパラメータ.</param>
    public static float Bezier(float fTime,
                               float fStartT, float fStartV, float fEndT, float fEndV,
                               float fSParamT, float fSParamV, float fEParamT, float fEParamV)
    {
        float fCalcT;
        float fAMid;
        float fAT;


        float fTrueTime = fTime;
        if (fTrueTime > 1.0f)
        {
            fTrueTime = 1.0f;
        }
        if (fTrueTime < 0.0f)
        {
            fTrueTime = 0.0f;
        }
        // The target time lies between the key times; for example, keys at 10 and 20 with fTime
        // 0.3 give 13.
        fCalcT = (fEndT - fStartT) * fTime + fStartT;

        float fResult = fEndV;
        float fT = 0.5f;
        float fTSep = 0.5f;

        // This loop bisects over the curve parameter. fT starts at 0.5 and the step halves each
        // pass (0.25, 0.125, ...), moving fT down when the curve's time overshoots fCalcT and up
        // otherwise; after 8 passes the last step is 1/512. This relies on the time component
        // growing with fT. Control points are the endpoints plus fSParamT and fEParamT.
        for (int i = 0; i < 8; i++)
        {
            float fA = 1.0f - fT;
            float fAA = fA * fA;
            float fAAA = fAA * fA;

            fAT = fAAA * fStartT
                + 3.0f * fAA * fT * (fSParamT + fStartT)
                + 3.0f * fA * fT * fT * (fEParamT + fEndT)
                + fT * fT * fT * fEndT;

            fAMid = fAT;

            fTSep /= 2.0f;

            if (fAMid > fCalcT)
            {
                fT -= fTSep;
            }
            else
            {
                fT += fTSep;
            }
        }

        {
            float fA = 1.0f - fT;
            float fAA = fA * fA;
            float fAAA = fAA * fA;

            // The value curve uses the same control-point form and is evaluated at the fT found
            // for the requested time.
            fResult = fAAA * fStartV
                      + 3.0f * fAA * fT * (fSParamV + fStartV)
                      + 3.0f * fA * fT * fT * (fEParamV + fEndV)
                      + fT * fT * fT * fEndV;
        }

        return fResult;
    }

    /// <summary>
    /// 二つのKeyframeを指定して、その間の値を、Curveの種類に応じて補完する。
    /// </summary>
    /// <typeparam name="T">これを補完する値のタイプ</typeparam>
    /// <param name="curve">Curveの値。これをもとにアルゴリズムを選択する。</param>
    /// <param name="time">始点から見た現在の時間。</param>
    /// <param name="startValue">開始の値</param>
    /// <param name="endValue">終了の値</param>
    /// <param name="startTime">開始の時間</param>
    /// <param name="endTime">終了の時間</param>
    public static float Interpolate<T>(SsCurveParams curve, float time, T startValue, T endValue, int startTime, int endTime)
    {
        switch (curve.Type)
        {
            case SsInterpolationType.Linear:
                    // Convert.ToSingle throws for values that cannot be converted to float, so
                    // non-numeric values have to go through SsInterpolatable instead.
                    return Linear(time, System.Convert.ToSingle(startValue), System.Convert.ToSingle(endValue));
            case SsInterpolationType.Hermite:
                return Hermite(time, System.Convert.ToSingle(startValue), System.Convert.ToSingle(endValue), curve.StartV, curve.EndV);
            case SsInterpolationType.Bezier:
                return Bezier(time, startTime, System.Convert.ToSingle(startValue), endTime, System.Convert.ToSingle(endValue), curve.StartT, curve.StartV, curve.EndT, curve.EndV);
            default:
                // Any other curve type returns the start value, so the value steps at the next
                // key.
                return System.Convert.ToSingle(startValue);
        }
    }

    /// <summary>
    /// 二つのKeyframeを指定して、その間の値を、Curveの種類に応じて補完する。
    /// </summary>
    /// <param name="curve">Curveの値。これをもとにアルゴリズムを選択する。</param>
    /// <param name="time">始点から見た現在の時間。</param>
    /// <param name="startValue">開始の値</param>
    /// <param name="endValue">終了の値</param>
    /// <param name="startTime">開始の時間</param>
    /// <param name="endTime">終了の時間</param>
    public static int Interpolate(SsCurveParams curve, float time, int startValue, int endValue, int startTime, int endTime)
    {
        return (int)Interpolate(curve, time, (float)startValue, (float)endValue, startTime, endTime);
    }

    /// <summary>
    /// 二つのキーフレームと時間を渡し、めっちゃごちゃごちゃして申し訳ないけど
    /// いい感じで補完した値を返す
    /// </summary>
    public static object InterpolateKeyValue(SsKeyFrameInterface prevKey, SsKeyFrameInterface nextKey, int time)
    {
        // キーがNoneだったら補完しない
        if (prevKey.Curve.IsNone)
        {
            return prevKey.ObjectValue;
        }
        int prevTime = prevKey.Time;
        int nextTime = nextKey.Time;
        float w_time = 0.0f;
        if (prevTime < nextTime)
        {
            // The weight is the elapsed fraction; for example, keys at 10 and 20 with time 15 give
            // 0.5. When the keys share a time or are out of order, the weight stays 0.
            w_time = (float)(time - prevTime) / (float)(nextTime - prevTime);
        }

        //SsInterpolatableじゃなかったら補完しない
        var myInterporatable = prevKey.ObjectValue as SsInterpolatable;
        if (myInterporatable == null)
        {
            // This path returns a boxed float even when the key values are ints.
            return SsInterpolation.Interpolate(prevKey.Curve, w_time, prevKey.ObjectValue, nextKey.ObjectValue, prevTime, nextTime);
        }
        else
        {
            return myInterporatable.GetInterpolated(prevKey.Curve, w_time, (SsInterpolatable)prevKey.ObjectValue, (SsInterpolatable)nextKey.ObjectValue, prevTime, nextTime);
        }
    }
}
