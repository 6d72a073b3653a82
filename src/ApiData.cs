/*
 * Bundles a payload object with an entity name and an optional confirmation callback, turns
 * dependency integration on and stamps the local creation time.
 */
using System;
using UnityEngine;

[Serializable]
public class ApiData
{
    public delegate void OnConfirmResult(bool rep, object data);

    public object data;
    public string entity;
    public bool integrateDependences;
    public System.DateTime lastConnectionDate;
    public OnConfirmResult callback;

    public ApiData(object obj, string name, OnConfirmResult cb = null)
    {
        this.data = obj;
        this.entity = name;
        this.integrateDependences = true;
        this.callback = cb;

        lastConnectionDate = DateTime.Now;
    }
}
