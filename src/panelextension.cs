using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extension estimate: each estimateCell picks a space and, for the spaces priced by area, the
/// square metres. The rates are set in the inspector, indexed by the cell's space option.
/// </summary>
public class panelextension : panel
{
    /// <summary>
    /// Rate per square metre for options 0 to 7; option 0 is "no space chosen" and should be 0.
    /// </summary>
    public float[] _ratePerMeter;
    /// <summary>
    /// Flat estimate for options from 8 up: entry 0 is option 8, entry 1 option 9, and so on.
    /// </summary>
    public float[] _flatRate;

    public void Setup()
    {
        setPosition(true, true, false);
    }

    /// <summary>
    /// An option without a rate, or an area option with no metres entered, gives 0 and the bare
    /// "$" label the cell shows when it is cleared.
    /// </summary>
    public void CalculateEstimate(estimateCell ec)
    {
        int option = ec._spacesDD.value;
        ec._estimate = 0f;
        if (option < 8)
        {
            // m keeps its last value when the field is emptied, so an empty field counts as 0.
            if (option < _ratePerMeter.Length && !string.IsNullOrEmpty(ec._meterIF.text))
            {
                ec._estimate = _ratePerMeter[option] * ec.m;
            }
        }
        else if (option - 8 < _flatRate.Length)
        {
            ec._estimate = _flatRate[option - 8];
        }

        if (ec._estimate > 0f)
        {
            ec._estimateTXT.text = "$" + ec._estimate.ToString("n2");
        }
        else
        {
            ec._estimateTXT.text = "$";
        }
    }
}
