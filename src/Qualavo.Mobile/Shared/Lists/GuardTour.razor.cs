/*
 * Renders one guard-tour tile for a TourAvailableV2: the route name, a timing block, the starting
 * point and, while the tour can still run, an action button. The timing block picks one of three
 * layouts by comparing the tour's times and status with the local clock: finished or expired,
 * already started, or upcoming. Clicking the button hands the same tour object back to the parent
 * through StartTour, and the component keeps no state beyond its two parameters.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Qualavo.GuardTours.Contract.Common.Enums;
using Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Shared.Lists
{
    public class GuardTour : ComponentBase
    {
        /// <summary>
        /// Valueless attribute put on every element and repeated inside each literal markup string
        /// so this component's scoped CSS matches; changing it means changing every literal too.
        /// </summary>
        private const string ScopeId = "b-8wlnm8bd2f";

        /// <summary>
        /// Raised with AvailableTour when Start or Continue is clicked; starting or resuming the
        /// tour is left to the parent.
        /// </summary>
        [Parameter] public EventCallback<TourAvailableV2> StartTour { get; set; }
        [Parameter, EditorRequired] public TourAvailableV2 AvailableTour { get; set; }

        /// <summary>
        /// Adds the upcoming class only while the start time is now or later, e.g. a 9:00 start
        /// viewed at 8:30 gets it and at 9:10 does not. It dereferences AvailableTour, so it is
        /// read only inside the null check.
        /// </summary>
        private string DateIndicatorClass =>
            "float-start align-content-center ms-2 tourDateIndicator " + (AvailableTour.StartTimeLocal < DateTime.Now ? "" : "upcoming");

        /// <summary>
        /// Yesterday only when the start falls on the previous calendar day; every other date,
        /// earlier or later, reads Today. E.g. a 23:30 start yesterday viewed at 00:15 shows
        /// Yesterday.
        /// </summary>
        private string DayLabel =>
            AvailableTour.StartTimeLocal.Date == DateTime.Now.Date.AddDays(-1d) ? "Yesterday" : "Today";

        /// <summary>
        /// Sequence numbers are fixed per call site and rise through the method so the renderer can
        /// diff branches across renders; new calls need their own unused numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "tile");
            __builder.AddAttribute(2, ScopeId);

            __builder.OpenElement(3, "label");
            __builder.AddAttribute(4, "class", "fw-bold pb-4px");
            __builder.AddAttribute(5, "style", "font-size: 16px;");
            __builder.AddAttribute(6, ScopeId);
            // Written before the null check, so with no tour the tile is just the outer div and an
            // empty label.
            __builder.AddContent(7, AvailableTour?.TourRouteName);
            __builder.CloseElement();

            if (AvailableTour != null)
            {
                // Over means an end time exists and has passed, or the status is Completed
                // whatever the times say; with no end time and another status it is never over.
                bool isOver = (AvailableTour.EndTimeLocal.HasValue && AvailableTour.EndTimeLocal < DateTime.Now)
                              || AvailableTour.Status == TourStatus.Completed;

                if (isOver)
                {
                    __builder.AddMarkupContent(8, "<img src=\"images/grayClock.svg\" class=\"float-start\" style=\"height: 17px;margin: .5em .5em auto 0;\" b-8wlnm8bd2f>\r\n            ");
                    __builder.OpenElement(9, "div");
                    __builder.AddAttribute(10, "style", "display: flow-root");
                    __builder.AddAttribute(11, ScopeId);

                    // The start line appears only when an actual start was recorded; otherwise
                    // only the finish or expiry line shows.
                    if (AvailableTour.ActualStartTimeLocal.HasValue)
                    {
                        __builder.OpenElement(12, "label");
                        __builder.AddAttribute(13, "class", "tourLabel pt-4px");
                        __builder.AddAttribute(14, ScopeId);
                        __builder.AddContent(15, "Started at ");
                        __builder.AddContent(16, AvailableTour.ActualStartTimeLocal.Value.ToString("hh:mm tt - MM/dd/yyyy"));
                        __builder.CloseElement();
                    }

                    __builder.OpenElement(17, "label");
                    __builder.AddAttribute(18, "class", "float-start tourLabel pt-4px");
                    __builder.AddAttribute(19, ScopeId);
                    // Completed reads Finished; any other tour here had its end time pass and
                    // reads Expired.
                    __builder.AddContent(20, AvailableTour.Status == TourStatus.Completed ? "Finished" : "Expired");
                    __builder.AddContent(21, " at ");
                    // A completed tour with no end time shows the current time instead,
                    // zero-padded, e.g. 03:40 PM.
                    __builder.AddContent(22, AvailableTour.EndTimeLocal.GetValueOrDefault(DateTime.Now).ToString("hh:mm tt"));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(23, "\r\n                        ");

                    __builder.OpenElement(24, "div");
                    __builder.AddAttribute(25, "class", DateIndicatorClass);
                    __builder.AddAttribute(26, ScopeId);
                    __builder.OpenElement(27, "label");
                    __builder.AddAttribute(28, "class", "fw-600 todayLabel");
                    __builder.AddAttribute(29, ScopeId);
                    __builder.AddContent(30, DayLabel);
                    __builder.CloseElement();
                    __builder.CloseElement();

                    __builder.CloseElement();
                }
                else if (AvailableTour.StartTimeLocal < DateTime.Now)
                {
                    // Reached when not over but the scheduled start has passed.
                    __builder.AddMarkupContent(31, "<label class=\"tourLabel pt-4px\" b-8wlnm8bd2f>Your tour started at:</label>\r\n            ");
                    __builder.OpenElement(32, "div");
                    __builder.AddAttribute(33, "class", "float-start d-flex flex-row flex-basis-content pt-4px");
                    __builder.AddAttribute(34, ScopeId);
                    __builder.AddMarkupContent(35, "<img src=\"images/grayClock.svg\" class=\"float-start\" style=\"height: 17px;margin: auto .5em auto 0;\" b-8wlnm8bd2f>\r\n                        ");

                    __builder.OpenElement(36, "label");
                    __builder.AddAttribute(37, "class", "float-start tourLabel");
                    __builder.AddAttribute(38, "style", "margin: auto 0 !important;padding: 0 !important");
                    __builder.AddAttribute(39, ScopeId);
                    // h:mm tt drops the leading zero, e.g. 9:05 AM, unlike the hh format in the
                    // over layout.
                    __builder.AddContent(40, AvailableTour.StartTimeLocal.ToString("h:mm tt"));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(41, "\r\n                        ");

                    __builder.OpenElement(42, "div");
                    __builder.AddAttribute(43, "class", DateIndicatorClass);
                    __builder.AddAttribute(44, ScopeId);
                    __builder.OpenElement(45, "label");
                    __builder.AddAttribute(46, "class", "fw-600 todayLabel");
                    __builder.AddAttribute(47, ScopeId);
                    __builder.AddContent(48, DayLabel);
                    __builder.CloseElement();
                    __builder.CloseElement();

                    __builder.CloseElement();
                }
                else
                {
                    __builder.AddMarkupContent(49, "<label class=\"tourLabel pt-4px\" b-8wlnm8bd2f>Your next tour starts at:</label>\r\n            ");
                    __builder.OpenElement(50, "div");
                    __builder.AddAttribute(51, "class", "float-start d-flex flex-row flex-basis-content pt-4px");
                    __builder.AddAttribute(52, ScopeId);
                    __builder.AddMarkupContent(53, "<img src=\"images/grayClock.svg\" class=\"float-start\" style=\"height: 17px;margin: auto .5em auto 0;\" b-8wlnm8bd2f>\r\n                        ");

                    __builder.OpenElement(54, "label");
                    __builder.AddAttribute(55, "class", "float-start tourLabel");
                    __builder.AddAttribute(56, "style", "margin: auto 0 !important;padding: 0 !important");
                    __builder.AddAttribute(57, ScopeId);
                    __builder.AddContent(58, AvailableTour.StartTimeLocal.ToString("h:mm tt"));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(59, "\r\n                        ");

                    __builder.OpenElement(60, "div");
                    __builder.AddAttribute(61, "class", DateIndicatorClass);
                    __builder.AddAttribute(62, ScopeId);
                    // Fixed Today text here, unlike DayLabel in the other two layouts.
                    __builder.AddMarkupContent(63, "<label class=\"fw-600 todayLabel\" b-8wlnm8bd2f>Today</label>");
                    __builder.CloseElement();

                    __builder.CloseElement();
                }

                // Shown for every non-null tour after whichever timing layout was chosen; clear:
                // both moves it below the floated elements.
                __builder.OpenElement(64, "div");
                __builder.AddAttribute(65, "class", "float-start d-flex flex-row flex-basis-content pt-4px pb-4px");
                __builder.AddAttribute(66, "style", "clear: both;");
                __builder.AddAttribute(67, ScopeId);
                __builder.AddMarkupContent(68, "<img src=\"images/grayGpsPin.svg\" class=\"float-start\" style=\"height: 14px;margin: 4px 11px 0 3px;\" b-8wlnm8bd2f>\r\n            ");
                __builder.OpenElement(69, "label");
                __builder.AddAttribute(70, "class", "tourLabel");
                __builder.AddAttribute(71, ScopeId);
                __builder.AddContent(72, AvailableTour?.StartingPoint);
                __builder.CloseElement();
                __builder.CloseElement();

                // Runnable means not Completed and an end time later than now, with the current
                // time used when none is set.
                bool canStillRun = AvailableTour != null
                                   && AvailableTour.Status != TourStatus.Completed
                                   && AvailableTour.EndTimeLocal.GetValueOrDefault(DateTime.Now) > DateTime.Now;

                if (canStillRun)
                {
                    // A started tour gets a live button; a future one gets a static Upcoming badge
                    // with no click handler.
                    if (AvailableTour.StartTimeLocal < DateTime.Now)
                    {
                        __builder.OpenElement(73, "div");
                        __builder.AddAttribute(74, "class", "w-100 pt-4px");
                        __builder.AddAttribute(75, "style", "display: flow-root");
                        __builder.AddAttribute(76, ScopeId);

                        __builder.OpenComponent<TelerikButton>(77);
                        // Using this as receiver re-renders the component after the parent's
                        // handler completes; the lambda reads AvailableTour at click time.
                        __builder.AddComponentParameter(78, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this, () => StartTour.InvokeAsync(AvailableTour)));
                        __builder.AddComponentParameter(79, "Class", "btn-primary float-end");
                        __builder.AddAttribute(80, "ChildContent", (RenderFragment)(buttonBuilder =>
                        {
                            // InProgress or Paused reads Continue; any other status reads Start.
                            bool isResumable = AvailableTour.Status == TourStatus.InProgress || AvailableTour.Status == TourStatus.Paused;
                            buttonBuilder.AddContent(81, isResumable ? "Continue" : "Start");
                        }));
                        __builder.CloseComponent();

                        __builder.CloseElement();
                    }
                    else
                    {
                        // Styled like a disabled button but a plain div, so clicks do nothing.
                        __builder.AddMarkupContent(82, "<div class=\"w-100 pt-4px\" style=\"display: flow-root\" b-8wlnm8bd2f><div class=\"btn-primary-disabled float-end\" b-8wlnm8bd2f>Upcoming</div></div>");
                    }
                }
            }

            __builder.CloseElement();
        }
    }
}
