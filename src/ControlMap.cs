// Stands for the class Unity's Input System generates from the project's input actions asset,
// which is not in the repository, and so neither is its generated code.
// The maps and actions are the ones the scripts look up by name through PlayerController; the
// device bindings are unknown and left empty, since input reaches the actions by name.
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Wraps one InputActionAsset built from inline JSON instead of giving typed accessors, so callers
/// reach maps and actions only through asset and by name. Each new ControlMap parses the text again
/// and owns a separate asset, so actions from two instances are different objects and a callback
/// added on one never fires from the other.
/// </summary>
public class ControlMap
{
    /// <summary>
    /// Set once by the constructor and never replaced. Game_Solo and Game_Swarm hold separate
    /// action objects under the same names, so a handler registered on Game_Solo's attack does not
    /// run when Game_Swarm's attack fires.
    /// </summary>
    public InputActionAsset asset { get; }

    /// <summary>
    /// The text is a C# verbatim string, so each doubled quote stands for one JSON quote; an edit
    /// must keep that doubling and valid JSON, since the parse runs here at construction. The two
    /// Game maps share their first nine actions, move through pause, and differ in the last three:
    /// c_scissors, c_hookshot and c_twister exist only in Game_Solo, and c_cannon, c_hammer and
    /// c_shield only in Game_Swarm, so a lookup of one of those in the other map finds nothing.
    /// Each move is a Value action expecting a Vector3 control; every other action is a Button.
    /// </summary>
    public ControlMap()
    {
        // Every Game action is in both Game maps, because ControlType.Game registers on both.
        asset = InputActionAsset.FromJson(@"{
    ""name"": ""ControlMap"",
    ""maps"": [
        {
            ""name"": ""Game_Solo"",
            ""actions"": [
                {
                    ""name"": ""move"",
                    ""type"": ""Value"",
                    ""expectedControlType"": ""Vector3""
                },
                {
                    ""name"": ""attack"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""dodge"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""mode_swap"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""sass"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""overkrill"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_holdselect"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_select"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""pause"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_scissors"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_hookshot"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_twister"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                }
            ],
            ""bindings"": []
        },
        {
            ""name"": ""Game_Swarm"",
            ""actions"": [
                {
                    ""name"": ""move"",
                    ""type"": ""Value"",
                    ""expectedControlType"": ""Vector3""
                },
                {
                    ""name"": ""attack"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""dodge"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""mode_swap"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""sass"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""overkrill"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_holdselect"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_select"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""pause"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_cannon"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_hammer"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_shield"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                }
            ],
            ""bindings"": []
        },
        {
            ""name"": ""Menu"",
            ""actions"": [
                {
                    ""name"": ""move"",
                    ""type"": ""Value"",
                    ""expectedControlType"": ""Vector3""
                },
                {
                    ""name"": ""back"",
                    ""type"": ""Button"",
                    ""expectedControlType"": ""Button""
                }
            ],
            ""bindings"": []
        }
    ],
    ""controlSchemes"": []
}");
    }
}
