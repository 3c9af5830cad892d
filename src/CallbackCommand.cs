/*
 * Declares callback, a delegate type for any method that takes no arguments and returns nothing.
 */
using UnityEngine;
using UnityEngine.UI;


    public delegate void callback();
