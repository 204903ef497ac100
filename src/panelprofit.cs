/*
 * Its Setup only shows the panel through the base class's setPosition.
 */
using UnityEngine;
using UnityEngine.UI;

public class panelprofit : panel
{
    public void Setup()
    {
        setPosition(true, true, false);
    }
}
