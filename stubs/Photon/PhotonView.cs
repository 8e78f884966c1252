// Networking stand-in (plain, not Photon PUN): network views, RPCs and the Photon behaviour bases.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets { All, Others }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public struct PhotonMessageInfo
{
    public PhotonPlayer sender;
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    internal int ownerId;

    public PhotonPlayer owner { get { return PhotonNetwork.Find(ownerId); } }
    public bool isMine { get { return owner == PhotonNetwork.player; } }

    /// <summary>All runs the method here at once; Others goes only to the other clients.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.All) RpcFrom(PhotonNetwork.player, methodName, parameters);
        else Debug.Log("Photon: RPC " + methodName + " to others");
    }

    /// <summary>For the Host: this client receives the RPC from sender.</summary>
    public void RpcFrom(PhotonPlayer sender, string methodName, params object[] parameters)
    {
        foreach (var c in GetComponents<UnityEngine.MonoBehaviour>())
            for (var t = c.GetType(); t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == methodName && x.IsDefined(typeof(PunRPC), false));
                if (m == null) continue;
                var ps = m.GetParameters();
                var args = ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo)
                    ? parameters.Append(new PhotonMessageInfo { sender = sender }).ToArray() : parameters;
                Engine.Call(c, methodName, args);
                break;
            }
    }
}

/// <summary>On another player's avatar, moves it toward the position its owner last sent, at walking speed.</summary>
public class PhotonTransformView : UnityEngine.MonoBehaviour
{
    public float m_Speed = 5;
    Vector3? m_Received;

    /// <summary>For the Host: the owner's client sends the avatar's position.</summary>
    public void Receive(Vector3 position) { m_Received = position; }

    void Update()
    {
        if (m_Received == null) return;
        var to = m_Received.Value - transform.position;
        if (to.magnitude <= m_Speed * Time.deltaTime) { transform.position = m_Received.Value; m_Received = null; }
        else transform.position = transform.position + to.normalized * (m_Speed * Time.deltaTime);
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }

    public class PunBehaviour : MonoBehaviour { }
}
