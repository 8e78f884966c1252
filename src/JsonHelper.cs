/*
 * Wraps a bare JSON array in an object with an "array" field, because JsonUtility only parses
 * objects, and then returns that field as T[].
 */
using System;
using UnityEngine; 




//json FORMAT 
//{ "array":    array from server  }

public class JsonHelper 
{
    public JsonHelper()
    { 
        
    }
	public static T[] getJsonArray<T>(string json)
    {
        string newJson = "{ \"array\": " + json + "}";
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
        return wrapper.array;
    }
     
    [Serializable]
    private class Wrapper<T>
    {
        public T[] array;
    }
}
