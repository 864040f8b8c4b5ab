/*
 * Base payload that carries only a media type tag.
 */
using System;

namespace Data.Response
{
    [Serializable]
    public class Media
    {
        public MediaType type;
    }
}
