// Stand-in for the Qualavo mobile API (what the app's Qualavo.Mobile.Api.Client calls): provisioning, version info,
// PIN auth, pin info, post orders, broadcasts, GPS punches, incidents, supervisor visits, training videos,
// S3 upload slots with their presigned PUTs, the websocket and the broadcast media files.
using System.ComponentModel.DataAnnotations;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using Qualavo.Events.Punch;
using Qualavo.Events.Schedule;
using Qualavo.Mobile.Api.Client.Models;
using Qualavo.Mobile.Api.Contract;
using Qualavo.Mobile.Api.Contract.GpsPunch;
using Qualavo.Mobile.Api.Contract.Incident;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Api.Contract.Provisioning;
using Qualavo.Mobile.Api.Contract.Template;
using Qualavo.Mobile.Api.Contract.TrainingVideo;
using ScheduleStatusType = Qualavo.Mobile.Api.Contract.IvrWeb.GetPinInfoResponse.ScheduleClass.ScheduleStatusType;

namespace QualavoServer;

public static class MobileApi
{
    public const string EventSource = "qualavo.server";

    public static void Map(WebApplication app, QualavoServerHost host)
    {
        var state = host.State;
        var seed = state.Seed;
        var auth = new PinAuthentication(state);

        // Every answer reports the API versions; an unsupported api-version (query or header) is refused.
        app.Use(async (context, next) =>
        {
            var versions = seed.MobileApiVersions;
            context.Response.Headers["api-supported-versions"] = string.Join(", ", versions.Supported);
            context.Response.Headers["api-deprecated-versions"] = string.Join(", ", versions.Deprecated.Keys);
            string asked = context.Request.Query["api-version"].FirstOrDefault() ?? context.Request.Headers["api-version"].FirstOrDefault();
            if (!string.IsNullOrEmpty(asked) && !versions.Supported.Contains(asked) && !versions.Deprecated.ContainsKey(asked))
            {
                await Json.Result(Errors("api-version", $"The API version '{asked}' is not supported."), Json.Camel, 400).ExecuteAsync(context);
                return;
            }

            await next();
        });

        app.MapGet("/provision", (string? provisioningCode) =>
        {
            var request = new GetProvisioningInfoRequest { ProvisioningCode = provisioningCode };
            var results = new List<ValidationResult>();
            if (!Validator.TryValidateObject(request, new ValidationContext(request), results, true))
            {
                return Json.Result(Errors("provisioningCode", results[0].ErrorMessage), Json.Camel, 400);
            }

            if (!seed.ProvisioningCodes.Contains(provisioningCode, StringComparer.OrdinalIgnoreCase))
            {
                return Json.Result(Errors("provisioningCode", "Invalid provisioning code."), Json.Camel, 400);
            }

            var tenantUrl = $"{host.MobileBaseUrl}/{seed.Tenant}";
            return Json.Result(new GetProvisioningInfoResponse
            {
                AuthUrl = $"{tenantUrl}/auth/pin",
                MobileBaseUrl = host.MobileBaseUrl,
                GuardToursBaseUrl = host.GuardToursBaseUrl,
                Tenant = seed.Tenant,
                S3UploadUrl = $"{tenantUrl}/s3/upload-urls",
                WebSocketUrl = host.WebSocketUrl,
                CompanyName = seed.CompanyName,
                LogoUrl = $"{host.MobileBaseUrl}/media/logo.svg",
                CustomerKey = seed.CustomerKey,
                Domain = seed.Domain,
                Flavor = seed.Flavor,
            }, Json.Camel);
        });

        app.MapGet("/version-info", () => Json.Result(seed.MobileApiVersions.Deprecated, Json.Camel));
        app.MapGet("/version-info/app", () => Json.Result(seed.AppDeprecatedVersions, Json.Camel));

        app.MapGet("/media/{name}", (string name) => Media(name, seed.CompanyName));

        app.Map("/ws", async (HttpContext context) =>
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                return Results.BadRequest();
            }

            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            await host.Events.SubscribeAsync(socket, context.Request.Query["eventFilter"], context.RequestAborted);
            return Results.Empty;
        });

        // Presigned PUT of the S3 slots and the tour task upload URLs: only an issued, unexpired slot takes bytes.
        app.MapPut("/s3/{bucket}/{**key}", async (string bucket, string key, HttpRequest request) =>
        {
            // The expires value in the URL's query is never read here: the slot's stored expiry
            // decides. S3 instead takes a presigned URL's expiry from its signed query parameters.
            if (!state.Uploads.TryGetValue($"{bucket}/{key}", out var upload) || upload.ExpiresAtUtc < DateTime.UtcNow ||
                request.Query["signature"] != Signature(upload))
            {
                // This stub answers 401 when the slot is unknown, expired or its signature does
                // not match, while S3 refuses such a presigned PUT with 403.
                return Results.Unauthorized();
            }

            using var content = new MemoryStream();
            await request.Body.CopyToAsync(content);
            upload.Content = content.ToArray();
            if (upload.TourId is Guid tourId && state.Tours.TryGetValue(tourId, out var tour))
            {
                GuardToursApi.JoinUploads(state, tour);
            }

            // A stored upload gets a plain 200 here with no ETag header, unlike an S3 PUT, which
            // returns the object's ETag.
            return Results.Ok();
        });

        app.MapPost("/{tenant}/auth/pin", async (string tenant, HttpRequest request) =>
            tenant != seed.Tenant ? Results.NotFound() : Json.Result(auth.Authorize(await Json.ReadAsync<JObject>(request) ?? new JObject()), Json.Camel));

        var api = app.MapGroup("/{tenant}");
        api.AddEndpointFilter(async (context, next) =>
        {
            var http = context.HttpContext;
            if ((string)http.Request.RouteValues["tenant"] != seed.Tenant)
            {
                return Results.NotFound();
            }

            var session = Authenticate(http, state);
            if (session == null)
            {
                return Results.Unauthorized();
            }

            http.Items[nameof(Session)] = session;
            return await next(context);
        });

        api.MapGet("/ivr-web/pin-info", (HttpContext http) => Json.Result(PinInfo(host, SessionOf(http)), Json.Camel));

        api.MapGet("/ivr-web/post-orders", (int workOrderId, int? skip, int? take, HttpContext http) =>
        {
            var position = seed.Positions.FirstOrDefault(p => p.WorkOrderId == workOrderId);
            if (position == null || position.Id != state.Schedule(SessionOf(http).ScheduleId)!.PositionId)
            {
                return Json.Result(Errors("workOrderId", "Unknown work order."), Json.Camel);
            }

            var items = position.PostOrders.Skip(skip ?? 0).Take(take is null or 0 ? int.MaxValue : take.Value).ToList();
            return Json.Result(new GetPostOrdersResponse
            {
                SiteInstructions = position.SiteInstructions,
                TotalCount = position.PostOrders.Count,
                PageSize = items.Count,
                Items = items,
            }, Json.Camel);
        });

        api.MapGet("/ivr-web/broadcasts", (BroadcastTarget broadcastTarget) => Json.Result(Broadcasts(host, broadcastTarget), Json.Camel));

        api.MapPost("/Gps/MobileSessionPunch", async (HttpContext http) =>
        {
            var request = await Json.ReadAsync<MobileSessionPunchRequest>(http.Request);
            var results = new List<ValidationResult>();
            if (request == null || !Validator.TryValidateObject(request, new ValidationContext(request), results, true))
            {
                return Json.Result(Errors("punch", results.FirstOrDefault()?.ErrorMessage ?? "A punch is required."), Json.Camel, 400);
            }

            return Json.Result(Punch(host, SessionOf(http), request, http.Response), Json.Camel);
        });

        api.MapGet("/incident/categories", () => Json.Result(new GetIncidentCategoriesResponse { Categories = seed.IncidentCategories }, Json.Camel));

        api.MapGet("/Templates/Incidents/{clientId:int}", (int clientId) =>
            Json.Result(new GetIncidentTemplateResponse { Items = seed.Clients.Any(c => c.Id == clientId) ? seed.IncidentTemplate : [] }, Json.Camel));

        api.MapPut("/s3/upload-urls", async (HttpRequest request) =>
        {
            var slots = await Json.ReadAsync<S3UploadRequest>(request);
            var response = new S3UploadResponse();
            for (var i = 0; i < (slots?.NumFiles ?? 0); i++)
            {
                var upload = Issue(state, "qualavo-incidents", $"{seed.Tenant}/incidents/{Guid.NewGuid()}.jpg");
                response.Add(new S3UploadResponseItem { Bucket = upload.Bucket, Key = upload.Key, Url = PresignedUrl(host, upload) });
            }

            return Json.Result(response, Json.Camel);
        });

        api.MapPost("/Incident", async (HttpContext http) =>
        {
            var request = await Json.ReadAsync<CreateIncidentRequest>(http.Request);
            var response = new CreateIncidentResponse { Errors = [] };
            var position = state.Position(state.Schedule(SessionOf(http).ScheduleId)!.PositionId);
            if (request == null || request.WorkOrderToken != position.WorkOrderToken.ToString())
            {
                response.FailureReason = "The incident does not belong to your post.";
                return Json.Result(response, Json.Camel);
            }

            foreach (var item in seed.IncidentTemplate.Where(i => i.IsRequired == true && !(i.Requirements?.Any() ?? false)))
            {
                var value = request.Fields?.FirstOrDefault(f => f.Key == item.Key)?.Value;
                if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                {
                    response.Errors[item.Key] = [$"{item.Label} is required."];
                }
            }

            var missing = request.Files?.FirstOrDefault(f => !state.Uploads.TryGetValue($"{f.S3Bucket}/{f.S3Key}", out var u) || u.Content == null);
            if (missing != null)
            {
                response.FailureReason = $"The file {missing.Filename} was not uploaded.";
            }

            response.Success = response.Errors.Count == 0 && missing == null;
            if (response.Success)
            {
                response.Errors = null;
                state.Incidents.Enqueue(request);
            }

            return Json.Result(response, Json.Camel);
        });

        api.MapPost("/incident/supervisor-visit", async (HttpContext http) =>
        {
            var request = await Json.ReadAsync<CreateSupervisorVisitRequest>(http.Request) ?? new CreateSupervisorVisitRequest();
            var results = new List<ValidationResult>();
            var response = new CreateSupervisorVisitResponse { Errors = [] };
            Validator.TryValidateObject(request, new ValidationContext(request), results, true);
            foreach (var result in results)
            {
                var member = result.MemberNames.First();
                response.Errors[char.ToLowerInvariant(member[0]) + member[1..]] = [result.ErrorMessage];
            }

            var position = state.Position(state.Schedule(SessionOf(http).ScheduleId)!.PositionId);
            if (results.Count == 0 && request.WorkOrderToken != position.WorkOrderToken.ToString())
            {
                response.FailureReason = "The visit does not belong to your post.";
            }

            response.Success = results.Count == 0 && response.FailureReason == null;
            if (response.Success)
            {
                response.Errors = null;
                state.SupervisorVisits.Enqueue(request);
            }

            return Json.Result(response, Json.Camel);
        });

        api.MapPost("/training-video/watch", async (HttpRequest request) =>
        {
            var session = await Json.ReadAsync<CreateTrainingVideoSessionRequest>(request);
            var created = session != null && session.Uuid != Guid.Empty && state.TrainingVideos.TryAdd(session.Uuid, new TrainingVideoSession { Request = session });
            return Json.Result(created, Json.Camel);
        });

        api.MapPost("/training-video/watch/{uuid:guid}", async (Guid uuid, HttpRequest request) =>
        {
            var update = await Json.ReadAsync<UpdateTrainingVideoStatisticsRequest>(request);
            if (update == null || !state.TrainingVideos.TryGetValue(uuid, out var video))
            {
                return Json.Result(false, Json.Camel);
            }

            video.PercentageComplete = Math.Clamp(update.PercentageComplete, video.PercentageComplete, 100);
            return Json.Result(true, Json.Camel);
        });
    }

    public static ModelStateResponse Errors(string field, string message) => new() { Errors = new() { [field] = [message] } };

    public static Session? Authenticate(HttpContext context, ServerState state)
    {
        var header = context.Request.Headers.Authorization.FirstOrDefault() ?? "";
        return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) &&
               state.Sessions.TryGetValue(header["Bearer ".Length..].Trim(), out var session) && session.ExpiresAtUtc > DateTime.UtcNow
            ? session
            : null;
    }

    private static Session SessionOf(HttpContext context) => (Session)context.Items[nameof(Session)]!;

    public static StoredUpload Issue(ServerState state, string bucket, string key)
    {
        // a new slot for a key already uploaded keeps the object, as S3 does
        var upload = new StoredUpload { Bucket = bucket, Key = key, ExpiresAtUtc = DateTime.UtcNow.AddMinutes(15), Content = state.Uploads.GetValueOrDefault($"{bucket}/{key}")?.Content };
        state.Uploads[$"{bucket}/{key}"] = upload;
        return upload;
    }

    public static string PresignedUrl(QualavoServerHost host, StoredUpload upload) =>
        $"{host.MobileBaseUrl}/s3/{upload.Bucket}/{string.Join('/', upload.Key.Split('/').Select(Uri.EscapeDataString))}?expires={new DateTimeOffset(upload.ExpiresAtUtc).ToUnixTimeSeconds()}&signature={Signature(upload)}";

    private static string Signature(StoredUpload upload) =>
        Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes($"{upload.Bucket}/{upload.Key}/{upload.ExpiresAtUtc.Ticks}")))[..32];

    private static GetBroadcastMessagesForMobileResponse Broadcasts(QualavoServerHost host, BroadcastTarget target)
    {
        if (!host.State.Seed.Broadcasts.TryGetValue(target, out var seeded))
        {
            return new GetBroadcastMessagesForMobileResponse();
        }

        return new GetBroadcastMessagesForMobileResponse
        {
            AudioBroadcasts = seeded.AudioBroadcasts,
            VideoBroadcasts = seeded.VideoBroadcasts.Select(v => new GetBroadcastMessagesForMobileResponse.VideoBroadcastForMobile
            {
                Id = v.Id,
                Title = v.Title,
                Uri = v.Uri.StartsWith('/') ? host.MobileBaseUrl + v.Uri : v.Uri,
                Required = v.Required,
                RequiredIntervalDays = v.RequiredIntervalDays,
            }).ToList(),
        };
    }

    private static GetPinInfoResponse PinInfo(QualavoServerHost host, Session session)
    {
        var state = host.State;
        lock (state)
        {
            var schedule = state.Schedule(session.ScheduleId)!;
            var position = state.Position(schedule.PositionId);
            var site = state.SiteOf(schedule);
            var employee = state.Employee(session.EmployeeId);
            return new GetPinInfoResponse
            {
                SessionUuid = session.SessionUuid,
                CheckInInterval = position.CheckInInterval,
                Fulfillment = session.EmployeeId == null ? "PositionBased" : "EmployeeBased",
                CustomerId = state.Seed.CustomerId,
                WorkOrderId = position.WorkOrderId,
                WorkOrderPin = position.Pin,
                WorkOrderToken = position.WorkOrderToken.ToString(),
                AttendanceVerificationRequired = position.AttendanceVerificationRequired,
                HasOfficerInstructions = position.PostOrders.Count > 0 || !string.IsNullOrEmpty(position.SiteInstructions),
                Is24HourBackToBack = position.Is24HourBackToBack,
                InboundPhoneNumber = state.Seed.InboundPhoneNumber,
                IncidentOnly = position.IncidentOnly,
                Broadcasts = Broadcasts(host, BroadcastTarget.General),
                Client = state.Seed.Clients.Single(c => c.Id == site.ClientId),
                ClientLocation = new() { Id = site.Id, Name = site.Name, Address = site.Address, City = site.City, State = site.State, PostalCode = site.PostalCode },
                ClientPosition = new() { Name = position.Name },
                ClockLast = schedule.Clocks.LastOrDefault(),
                AllClocks = schedule.Clocks.AsEnumerable().Reverse().ToList(),
                Employee = employee == null ? null : new() { Id = employee.Id, Name = employee.Name, Pin = employee.Pin, EmployeeUuid = employee.Uuid },
                Schedule = new()
                {
                    Id = schedule.Id,
                    ScheduleUuid = schedule.Uuid,
                    StartDateLocal = PinAuthentication.Local(schedule.StartUtc),
                    StartDateUtc = schedule.StartUtc,
                    EndDateLocal = PinAuthentication.Local(schedule.EndUtc),
                    EndDateUtc = schedule.EndUtc,
                    IsAcceptingMobilePunches = ServerState.IsOpen(schedule),
                    ScheduleStatus = state.CurrentStatus(schedule, DateTime.UtcNow),
                },
            };
        }
    }

    /// <summary>
    /// A GPS punch: the punch goes to the session's schedule, or (clock in) to another current schedule of the same
    /// employee or position whose site is in range, which moves the session there. In range it changes the schedule's
    /// status and sends PunchCreateEvent and ScheduleStatusChangeEvent to the schedule's subscribers (and
    /// MobileSessionPunchEvent to the session's when the work order changed); otherwise MobileSessionPunchEvent tells why.
    /// The events go out once the response is sent, as the back end's event bus delivers them after accepting the punch.
    /// </summary>
    private static MobileSessionPunchResponse Punch(QualavoServerHost host, Session session, MobileSessionPunchRequest request, HttpResponse httpResponse)
    {
        var state = host.State;
        var now = DateTime.UtcNow;
        var response = new MobileSessionPunchResponse();
        Schedule? matched;
        Schedule current;
        ScheduleStatusType previous = default, next = default;
        var workOrderChanged = false;
        lock (state)
        {
            current = state.Schedule(session.ScheduleId)!;
            if (request.SessionUuid != Guid.Empty && request.SessionUuid != session.SessionUuid)
            {
                response.PunchResult = PunchResult.NonRetryable;
                response.FailureTitle = "Invalid session";
                response.FailureReason = "Your session is no longer valid.";
            }
            else
            {
                var candidates = new List<Schedule> { current };
                if (request.ClockType == MobileSessionPunchRequest.ClockTypeEnum.In && !request.IsStatusCheck)
                {
                    candidates.AddRange(state.Seed.Schedules.Where(s => s != current && state.IsCurrent(s, now) &&
                        (session.EmployeeId == null ? s.PositionId == current.PositionId : s.EmployeeId == session.EmployeeId)));
                }

                candidates = candidates.Where(s => s.Status != ScheduleStatusType.Canceled).ToList();
                matched = candidates.FirstOrDefault(s =>
                {
                    var site = state.SiteOf(s);
                    return ServerState.Distance(request.Latitude!.Value, request.Longitude!.Value, site.Latitude, site.Longitude) <= site.GpsToleranceMeters;
                });

                if (candidates.Count == 0)
                {
                    response.PunchResult = PunchResult.MissingSchedule;
                    response.FailureTitle = "No schedule";
                    response.FailureReason = "No matching schedules found.";
                }
                else if (matched == null)
                {
                    var site = state.SiteOf(current);
                    var distance = ServerState.Distance(request.Latitude!.Value, request.Longitude!.Value, site.Latitude, site.Longitude);
                    response.PunchResult = PunchResult.Retryable;
                    response.FailureTitle = "Out of range";
                    response.FailureReason = $"You are {distance:0} meters from {site.Name}; punches are accepted within {site.GpsToleranceMeters} meters.";
                    response.ExpectedLatitude = site.Latitude;
                    response.ExpectedLongitude = site.Longitude;
                    response.GpsPunchToleranceMeters = site.GpsToleranceMeters;
                }
                else
                {
                    previous = state.CurrentStatus(matched, now);
                    matched.Status = request.IsStatusCheck ? matched.Status
                        : request.ClockType == MobileSessionPunchRequest.ClockTypeEnum.In ? ScheduleStatusType.ClockedIn : ScheduleStatusType.ClockedOut;
                    next = state.CurrentStatus(matched, now);
                    matched.Clocks.Add(new GetPinInfoResponse.ClockClass
                    {
                        Type = request.ClockType == MobileSessionPunchRequest.ClockTypeEnum.In ? GetPinInfoResponse.ClockTypeEnum.In : GetPinInfoResponse.ClockTypeEnum.Out,
                        IsStatusCheck = request.IsStatusCheck,
                        TimeUtc = now,
                        TimeLocal = PinAuthentication.Local(now),
                    });
                    workOrderChanged = matched.PositionId != current.PositionId;
                    if (matched != current)
                    {
                        session.ScheduleId = matched.Id;
                        if (session.EmployeeId != null && matched.EmployeeId == null)
                        {
                            matched.EmployeeId = session.EmployeeId;
                        }
                    }

                    response.PunchResult = PunchResult.Successful;
                    response.WorkOrderHasChanged = workOrderChanged;
                    response.MatchedScheduleIds = [matched.Id];
                    response.EmployeeScheduleId = matched.EmployeeScheduleId;
                    current = matched;
                }
            }
        }

        var seed = state.Seed;
        httpResponse.OnCompleted(async () =>
        {
            if (response.PunchResult == PunchResult.Successful)
            {
                await host.Events.PublishEventAsync(EventSource, new PunchCreateEvent { ScheduleUuid = current.Uuid, Uuid = Guid.NewGuid(), Tenant = seed.Tenant, CustomerId = seed.CustomerId });
                if (previous != next)
                {
                    await host.Events.PublishEventAsync(EventSource, new ScheduleStatusChangeEvent
                    {
                        ScheduleUuid = current.Uuid, ScheduleStatus = next.ToString(), PreviousScheduleStatus = previous.ToString(),
                        Uuid = current.Uuid, Tenant = seed.Tenant, CustomerId = seed.CustomerId,
                    });
                }
            }

            if (response.PunchResult != PunchResult.Successful || workOrderChanged)
            {
                await host.Events.PublishEventAsync(EventSource, new MobileSessionPunchEvent
                {
                    SessionUuid = session.SessionUuid,
                    PunchResult = (MobileSessionPunchEvent.PunchResultEnum)(int)response.PunchResult,
                    PunchStatus = response.PunchResult.ToString(),
                    ExpectedLatitude = response.ExpectedLatitude,
                    ExpectedLongitude = response.ExpectedLongitude,
                    GpsPunchToleranceMeters = response.GpsPunchToleranceMeters,
                    FailureReason = response.FailureReason,
                    FailureTitle = response.FailureTitle,
                    WorkOrderHasChanged = workOrderChanged,
                    Uuid = Guid.NewGuid(), Tenant = seed.Tenant, CustomerId = seed.CustomerId,
                });
            }
        });

        return response;
    }

    /// <summary>The company logo (SVG) and the broadcasts' media: a short tone as a WAV file, which a video element plays.</summary>
    private static IResult Media(string name, string companyName)
    {
        if (name == "logo.svg")
        {
            var svg = $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"240\" height=\"60\"><rect width=\"240\" height=\"60\" fill=\"#235791\"/><text x=\"120\" y=\"38\" font-size=\"20\" fill=\"#fff\" text-anchor=\"middle\" font-family=\"sans-serif\">{System.Net.WebUtility.HtmlEncode(companyName)}</text></svg>";
            return Results.Text(svg, "image/svg+xml");
        }

        if (!name.EndsWith(".wav"))
        {
            return Results.NotFound();
        }

        const int rate = 8000, seconds = 5;
        using var stream = new MemoryStream();
        using (var writer = new BinaryWriter(stream, Encoding.ASCII, true))
        {
            writer.Write("RIFF"u8); writer.Write(36 + rate * seconds * 2); writer.Write("WAVEfmt "u8);
            writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(rate); writer.Write(rate * 2); writer.Write((short)2); writer.Write((short)16);
            writer.Write("data"u8); writer.Write(rate * seconds * 2);
            for (var i = 0; i < rate * seconds; i++)
            {
                writer.Write((short)(Math.Sin(2 * Math.PI * 440 * i / rate) * 3000));
            }
        }

        return Results.File(stream.ToArray(), "audio/wav", enableRangeProcessing: true);
    }
}
