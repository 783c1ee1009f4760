/*
 * Base trap behaviour whose virtual Trigger does nothing unless a subclass overrides it.
 */
using UnityEngine;

using Hero;

namespace Lair
{
public class CTrapBase : MonoBehaviour
{
    public virtual void Trigger()
    {
    }
}
}
