/*
 * Lets Newtonsoft.Json write a Texture2D as a base64 string of its PNG bytes and read it back by
 * decoding that string into a new texture.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

public class TextureConverter : JsonConverter<Texture2D>
{
    public override void WriteJson(JsonWriter writer, Texture2D value, JsonSerializer serializer)
    {
        string base64 = Convert.ToBase64String(value.EncodeToPNG());
        
        writer.WriteValue(base64);
    }

    public override Texture2D ReadJson(JsonReader reader, Type objectType, Texture2D existingValue, bool hasExistingValue,
        JsonSerializer serializer)
    {
        // A JSON null value is a texture that was null.
        if (reader.TokenType == JsonToken.Null)
            return null;

        // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded image.
        var texture = new Texture2D(2,2);
        
        byte[] bytes = Convert.FromBase64String((string)reader.Value);
        
        texture.LoadImage(bytes);
        
        return texture;
    }
}
