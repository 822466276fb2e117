/*
 * Empty MonoBehaviour marked Obsolete, so any use of it gives a compiler warning.
 */
using System;
using UnityEngine;

namespace Alvario.Modules.NewsLetter.View
{
    [Obsolete]
    public class NewsLetterLayoutView : MonoBehaviour
    {}
}
