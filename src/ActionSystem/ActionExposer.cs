/*
 * Maps a Names value to the static helpers of the concrete action class. ToAction builds an action
 * from the parameters stored on an ActionAnimation, while ParamNames and ParameterGetType return
 * the labels and types of one constructor signature picked by index. Only Move is handled in each
 * switch, so Rotate, Show or any other name reaches the default branch and throws.
 */
using System;
using UnityEngine;

namespace ActionSystem
{
    public static class ActionExposer
    {
        public enum Names
        {
            Move,
            Rotate,
            Show,
            // New Action Names go above this line
        }

        //This function converts the contents of an action animation to an action
        public static Action ToAction(ActionAnimation animation)
        {
            switch (animation.actionName)
            {
                case Names.Move:
                    return Move.CreateAction(animation.GetParameters());

                default:
                    throw new Exception("Action is not set up to be converted");
            }
        }

        public static string[] ParamNames(Names _name, int index)
        {
            switch (_name)
            {
                case Names.Move:
                    // The index picks a row of Move.ParamNames; for example, 2 gives the two
                    // labels of the GameObject-to-GameObject signature. An index outside the seven
                    // rows throws IndexOutOfRangeException.
                    return Move.ParamNames[index];

                default:
                    throw new Exception("Action is not set up to return parameters");
            }

        }

        public static Type[] ParameterGetType(Names _name, int index)
        {
            switch (_name)
            {
                case Names.Move:
                    return Move.AdditionalParams[index];
                default:
                    throw new Exception("Action is not set up to return parameters");
            }
        }

        /// <summary>
        /// Move.CompareSignature returns -1 when a parameter array has exactly this many entries.
        /// </summary>
        public static int AdditionalParameterIndex => 5;
    }

}
