/*
 * Common response envelope: a flag, a message, and an untyped data payload.
 */
using System;

namespace EVVIVO.Api.Model
{
  public  class MP_ApiResult
    {
        public string Flag { get; set; }
        public string Msg { get; set; }

        public Object Data { get; set; }
    }
}
