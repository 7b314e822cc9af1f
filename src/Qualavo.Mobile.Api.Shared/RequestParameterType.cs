/*
 * Chooses where request parameters go; QUERY and JSON alias Query and Body.
 */
using System.Net.Http;

namespace Qualavo.Mobile.Api.Shared;

public enum RequestParameterType { Query, Body, QUERY = Query, JSON = Body }
