/*
 * Groups five public lists (64-bit integers, two string lists, floats and ints) that callers fill
 * and read directly; the finalizer sets each one to null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace MagiTable
{
public class SLineTable
{
    public List<Int64> listInt64 = new List<Int64>();
    public List<string> listString = new List<string>();
    public List<string> listWString = new List<string>();
    public List<float> listFloat = new List<float>();
    public List<int> listIndex = new List<int>();
    ~SLineTable()
    {
        listInt64 = null;
        listString = null;
        listWString = null;
        listFloat = null;
        listIndex = null;
    }
}
}
