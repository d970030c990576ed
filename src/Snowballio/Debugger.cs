/*
 * A singleton that keeps the most recent string passed to Log, overwriting any earlier one.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using HyperCasual;

namespace Snowballio
{
    public class Debugger : SingletonMonoBehaviour<Debugger>
    {
        string message;

        public Debugger() { }

        public void Log(string str)
        {
            this.message = str;
        }
    }
}
