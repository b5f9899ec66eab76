// Stands for the class Unity's Input System generates from the project's input actions asset,
// which is not in the repository, and so neither is its generated code.
// The maps and actions are the ones the scripts look up by name through PlayerController; the
// device bindings are unknown and left empty, since input reaches the actions by name.
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public class ControlMap : IDisposable
{
    public InputActionAsset asset { get; }

    public ControlMap()
    {
        // Every Game action is in both Game maps, because ControlType.Game registers on both.
        asset = InputActionAsset.FromJson(@"{
    ""name"": ""ControlMap"",
    ""maps"": [
        {
            ""name"": ""Game_Solo"",
            ""id"": ""5ff5d8ce-fe90-43df-9ecf-5ba7289528ff"",
            ""actions"": [
                {
                    ""name"": ""move"",
                    ""type"": ""Value"",
                    ""id"": ""46c2ddf9-c252-49af-88cd-4b3d785ea987"",
                    ""expectedControlType"": ""Vector3""
                },
                {
                    ""name"": ""attack"",
                    ""type"": ""Button"",
                    ""id"": ""d2d8ce95-9389-4d45-b369-b4c82bb8f2b7"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""dodge"",
                    ""type"": ""Button"",
                    ""id"": ""055d9a7f-0f70-4c67-9bb1-8da9278cd060"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""mode_swap"",
                    ""type"": ""Button"",
                    ""id"": ""f675a0af-e561-44fd-b91a-cd6a1704181b"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""sass"",
                    ""type"": ""Button"",
                    ""id"": ""1357885c-88a7-41d1-bc66-64fed42b883a"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""overkrill"",
                    ""type"": ""Button"",
                    ""id"": ""cd013aed-91f9-4243-bb0d-795d32f33ef1"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_holdselect"",
                    ""type"": ""Button"",
                    ""id"": ""425353e2-930b-4343-a034-261fd8822fa3"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_select"",
                    ""type"": ""Button"",
                    ""id"": ""2e0a5be6-c04c-49b9-9484-a0a44d22bfea"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""pause"",
                    ""type"": ""Button"",
                    ""id"": ""54a9d69c-2fba-4db2-ae0a-10a3e3a1264e"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_scissors"",
                    ""type"": ""Button"",
                    ""id"": ""5ca6e124-f2e0-43ff-bceb-436785621905"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_hookshot"",
                    ""type"": ""Button"",
                    ""id"": ""62e3d0d0-83c9-42d3-a64f-1a942db80212"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_twister"",
                    ""type"": ""Button"",
                    ""id"": ""bf04095a-61eb-43fa-9ded-52486f9ac6ee"",
                    ""expectedControlType"": ""Button""
                }
            ],
            ""bindings"": []
        },
        {
            ""name"": ""Game_Swarm"",
            ""id"": ""dc17bf9e-65e7-4257-9012-2b545e096a7b"",
            ""actions"": [
                {
                    ""name"": ""move"",
                    ""type"": ""Value"",
                    ""id"": ""93ffc8a5-b36c-4fee-b3ce-200c0409ff65"",
                    ""expectedControlType"": ""Vector3""
                },
                {
                    ""name"": ""attack"",
                    ""type"": ""Button"",
                    ""id"": ""01f89cf9-2987-4ee1-8311-04d041dcddf0"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""dodge"",
                    ""type"": ""Button"",
                    ""id"": ""21867551-b736-4564-9480-f8074f32db63"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""mode_swap"",
                    ""type"": ""Button"",
                    ""id"": ""ff58d6f3-884a-4ab7-8f2f-d3f43b675368"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""sass"",
                    ""type"": ""Button"",
                    ""id"": ""b95af5b1-1aa4-478c-be07-ed6134be732a"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""overkrill"",
                    ""type"": ""Button"",
                    ""id"": ""939ba81b-4d57-40f1-9a9f-b77586f4dc79"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_holdselect"",
                    ""type"": ""Button"",
                    ""id"": ""6c01550e-fe84-4f71-8f2e-f4bfebda75eb"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_select"",
                    ""type"": ""Button"",
                    ""id"": ""8e3e0017-1f44-411c-a1e5-0a9ef37dd7a1"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""pause"",
                    ""type"": ""Button"",
                    ""id"": ""c5706c8e-0f0a-4100-b3b0-5aac0aea4dfd"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_cannon"",
                    ""type"": ""Button"",
                    ""id"": ""b3996eab-4d40-4dc6-b219-8bcfe25c7687"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_hammer"",
                    ""type"": ""Button"",
                    ""id"": ""42f083e1-5188-41d7-9ba8-3b0b3e393441"",
                    ""expectedControlType"": ""Button""
                },
                {
                    ""name"": ""c_shield"",
                    ""type"": ""Button"",
                    ""id"": ""f3acd93d-4515-4f2b-93b5-51a432aa59af"",
                    ""expectedControlType"": ""Button""
                }
            ],
            ""bindings"": []
        },
        {
            ""name"": ""Menu"",
            ""id"": ""de915b21-b026-4ccd-907d-6e61f12fcd63"",
            ""actions"": [
                {
                    ""name"": ""move"",
                    ""type"": ""Value"",
                    ""id"": ""f1942df9-f0be-4432-a3a7-6f33aa1ddadd"",
                    ""expectedControlType"": ""Vector3""
                },
                {
                    ""name"": ""back"",
                    ""type"": ""Button"",
                    ""id"": ""1618e8de-2d2e-4704-9487-8080c129db15"",
                    ""expectedControlType"": ""Button""
                }
            ],
            ""bindings"": []
        }
    ],
    ""controlSchemes"": []
}");
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(asset);
    }
}
