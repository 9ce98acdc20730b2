/*
 * Moves a displayed amount toward a target over a fixed span of real time. SetFinalValue sets the
 * target and the deadline. Each GetAmount call moves the shown value by a frame-sized share of the
 * remaining gap and returns it, so it is meant to be called once per frame.
 */
using UnityEngine;
using System;

public class ChipTweener
{
    protected double FinalAmount;
    protected double PreviousAmount;
    protected double FinishTime;
    protected double Duration;

    public ChipTweener(double duration)
    {
        Duration = duration;
    }

    public void SetFinalValue(double current, double prev = -1)
    {
        FinalAmount = current;
        // -1 means the value keeps going from wherever it currently is.
        if (prev != -1)
        {
            PreviousAmount = prev;
        }
        FinishTime = Time.realtimeSinceStartup + Duration;
    }

    public double GetAmount()
    {
        if (FinalAmount != PreviousAmount)
        {
            bool increment = FinalAmount > PreviousAmount;
            if (FinishTime > Time.realtimeSinceStartup)
            {
                // Gap over seconds left, times frame time: a gap of 100 with 0.5 s left and a 0.02
                // s frame moves 4. Min and Max stop it overshooting.
                double delta = (FinalAmount - PreviousAmount) / (FinishTime - Time.realtimeSinceStartup) * Time.deltaTime;
                if (increment)
                {
                    PreviousAmount = System.Math.Min(FinalAmount, PreviousAmount + delta);
                }
                else
                {
                    PreviousAmount = System.Math.Max(FinalAmount, PreviousAmount + delta);
                }
            }
            else
            {
                // After the deadline the value jumps to the target.
                PreviousAmount = FinalAmount;
            }
        }
        return PreviousAmount;
    }

    public string GetAbrAmount(int length = 5, bool addRupeeSymbol = true, bool showDecimal = true)
    {
        return Util.GetAbbreviatedValueForAmount(this.GetAmount(), length, addRupeeSymbol, showDecimal);
    }

    public bool IsFinished()
    {
        return FinalAmount == PreviousAmount;
    }

}
