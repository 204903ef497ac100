/*
 * Shows the panel through the base class's setPosition and does nothing else.
 */
using UnityEngine;
using UnityEngine.UI;

public class panelproducts : panel
{
    public void Setup()
    {
        setPosition(true, true, false);
    }
}
