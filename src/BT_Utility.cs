/*
 * Maps each BTNodeClasses value to a new node attached to the given tree with a null parent. Nodes
 * that take extra constructor arguments get fixed literals here. The builder in
 * BehaviorTreeReference calls ReadProxyParams on each node right after creating it.
 */
using System;
using UnityEngine;
using AI;

public static class BT_Utility
{


    /// <summary>
    /// Given a nodeClass and current parameters give a new tree node.
    /// </summary>
    /// <param name="tree">The target behavior tree which this node exists in.</param>
    /// <param name="targetClass">The target node class to be created</param>
    /// <returns></returns>
    /// <exception cref="Exception">Thrown if targetClass evaluates to none, or is mearly not in the switch.</exception>
    public static TreeNode CreateNodeRaw(BehaviorTree tree, TreeNode.BTNodeClasses targetClass)
    {
        // Each new enum member needs a case here. Without one, the value falls through to the
        // throw and aborts the tree build at load time.
        switch (targetClass)
        {

            // Nodes are created without a parent; the caller attaches them afterwards through
            // SetRoot or AddNode.
            case TreeNode.BTNodeClasses.L_Wait:
                return (new WaitNode(null, tree, 2));
            case TreeNode.BTNodeClasses.L_Attack:
                return (new L_AttackNode(null, tree));
            case TreeNode.BTNodeClasses.L_Attack2:
                return (new L_Attack2Node(null, tree));
            case TreeNode.BTNodeClasses.L_Attack3:
                return (new L_Attack3Node(null, tree));
            case TreeNode.BTNodeClasses.L_Attack4:
                return (new L_Attack4Node(null, tree));
            case TreeNode.BTNodeClasses.L_AttackEnd:
                return (new L_AttackNodeEnd(null, tree));
            case TreeNode.BTNodeClasses.L_Aim:
                return (new L_AimNode(null, tree));
            case TreeNode.BTNodeClasses.L_MoveToPlayer:
                return (new L_MoveToPlayerNode(null, tree));
            // The timed nodes get literal defaults: 1f here and for the look node, 2 for wait and
            // repeater, and two 1f values for the proximity reset.
            case TreeNode.BTNodeClasses.L_OrbitTargetFor:
                return (new L_OrbitTargetFor(null, tree, 1f));
            case TreeNode.BTNodeClasses.L_Look:
                return (new L_Look(null, tree, 1f));
            case TreeNode.BTNodeClasses.L_WakeUp:
                return (new L_WakeUp(null, tree));
            case TreeNode.BTNodeClasses.L_MoveToTarget:
                return (new L_MoveToTarget(null, tree));
            case TreeNode.BTNodeClasses.L_CompleteEntry:
                return (new L_CompleteEntry(null, tree));
            case TreeNode.BTNodeClasses.L_LookAt:
                return (new L_LookAt(null, tree));
            // Composites
            case TreeNode.BTNodeClasses.C_Selector:
                return (new SelectorNode(null, tree));
            case TreeNode.BTNodeClasses.C_Sequence:
                return (new SequenceNode(null, tree));
            case TreeNode.BTNodeClasses.C_Random:
                return (new RandomSelectorNode(null, tree));

            // Decorators
            case TreeNode.BTNodeClasses.D_Repeater:
                return (new RepeaterNode(null, tree, 2));
            case TreeNode.BTNodeClasses.D_Inverter:
                return (new InverterNode(null, tree));
            case TreeNode.BTNodeClasses.D_SeePlayer:
                return (new D_SeePlayer(null, tree));
            case TreeNode.BTNodeClasses.D_Stunned:
                return (new D_Stunned(null, tree));
            case TreeNode.BTNodeClasses.D_IsTargetOpen:
                return (new D_IsTargetOpen(null, tree));
            case TreeNode.BTNodeClasses.D_IsKnockedDown:
                return (new D_IsKnockedDown(null, tree));
            case TreeNode.BTNodeClasses.D_IsCutsceneTarget:
                return (new D_IsCutsceneTarget(null, tree));
            // Services
            case TreeNode.BTNodeClasses.S_OnDie:
                return (new OnDieNode(null, tree));
            case TreeNode.BTNodeClasses.S_OnStun:
                return (new OnStunNode(null, tree));
            case TreeNode.BTNodeClasses.S_ResetOnPlayerProximity:
                return (new S_ResetOnPlayerProximity(null, tree, 1f, 1f));
            // None lands here too. ProxyToTree checks IsNull only for the root, so a child proxy
            // of class None throws during the build.
            default:
                break;
        }
        // The message includes the offending enum value, which identifies the proxy entry with no
        // matching node class.
        throw new Exception(string.Format("Given Tree nodeClass does not have a class associated with it. Given Node Class is {0}. ", targetClass));
    }
}
