/*
 * Builds the data behind user, price and transaction reports for one mandator, reading users,
 * stations and transactions through a unit of work wrapped around the context passed to the
 * constructor. Most methods start from a repository query, narrow it with optional filters from
 * the request model (mandator GUID, date range, user type, period type), then count or walk the
 * results in memory and shape them into chart series and categories. Period-based methods turn a
 * period type into day, week-of-month or month buckets. GetWeekNumber and GetDatesOfWeek number
 * the Monday-to-Sunday weeks of a month in the same way, and month labels go through
 * CheckValueOfMonth. Cumulative user charts carry a running total that starts from a count taken
 * before the period.
 */
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    /// <summary>
    /// Every report method reads through the one unit of work held in the field below, so all of
    /// them share the context given to the constructor.
    /// </summary>
    public class ReportClass
    {
        /// <summary>
        /// Set once in the constructor and never replaced; each repository used here is reached
        /// through it.
        /// </summary>
        private UnitOfWork _unitOfWork;
        /// <summary>
        /// The context is supplied by the caller, so its lifetime and disposal stay with the caller
        /// rather than with this class.
        /// </summary>
        public ReportClass(MPPAEntities _context)
        {
            // Turns off automatic change detection on the caller's context object, so the setting
            // also holds for any other code that uses the same context. The methods here only
            // query; the hourly dashboard methods change StartDateTime on loaded objects in
            // memory, and nothing here saves those objects.
            _context.Configuration.AutoDetectChangesEnabled = false;
            // All repository access below goes through this unit of work built on the same
            // context.
            _unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// Splits the selected users by their IsActive flag and returns two entries, active first
        /// and inactive second, each with a count and a percentage of the total. If no user
        /// matches, the list comes back empty rather than holding two zero entries.
        /// </summary>
        public List<UserForReportModel> GetPercentageOfUsers(ModelForUserReport modelForUserReport)
        {

            var users = _unitOfWork.UserRepository.GetAll();

            // With a null model no filter is applied, so every user of every mandator is counted.
            if (modelForUserReport != null)
            {
                //Filter by mandator
                users = users.Where(u => u.MandatorGuid.ToString() == modelForUserReport.MandatorGuid);
                //Filter by startDateEndDate
                if (modelForUserReport.StartDate.HasValue && modelForUserReport.EndDate.HasValue)
                {
                    // The period is open at the start and closed at the end: a user registered
                    // exactly at StartDate is left out, and one registered exactly at EndDate is
                    // kept. Both ends must be set, or no date filter is applied.
                    users = users.Where(u => u.RegistrationTime > modelForUserReport.StartDate && u.RegistrationTime <= modelForUserReport.EndDate);
                }
            }

            List<UserForReportModel> listPercentageOfUsers = new List<UserForReportModel>();


            //take count of all users
            var countOfUsers = users.Count();

            // The zero check guards the divisions below; with no users the method skips them and
            // returns the empty list.
            if (countOfUsers != 0)
            {
                int countActiveUsers = 0;
                int countInactiveUsers = 0;
                // Enumerating the query runs it again after the Count above, and each user falls
                // into exactly one of the two counters because IsActive is a plain bool.
                foreach (var user in users)
                {
                    if (user.IsActive)
                    {
                        countActiveUsers++;
                    }
                    else if(!user.IsActive)
                    {
                        countInactiveUsers++;
                    }

                }
                // The multiplication happens in int, then the division is done in decimal and
                // rounded to two places. For example, 1 inactive out of 3 users gives 100 / 3 =
                // 33.333…, stored as 33.33, while the 2 active users give 66.67.
                decimal percentageisNotActive = Math.Round((countInactiveUsers * 100) / (decimal)countOfUsers, 2);
                decimal percentageIsActive = Math.Round(((decimal)(countActiveUsers * 100)) / (decimal)countOfUsers, 2);
                // The type labels are key strings that are passed through unchanged to whoever
                // displays the report.
                listPercentageOfUsers.Add(new UserForReportModel
                {
                    percentage = percentageIsActive,
                    UserType = "reports.ActiveUsers",
                    count= countActiveUsers
                });
                listPercentageOfUsers.Add(new UserForReportModel
                {
                    percentage = percentageisNotActive,
                    UserType = "reports.InactiveUsers",
                    count= countInactiveUsers
                });
            }

            // Holds either two entries or none, depending on the count check above.
            return listPercentageOfUsers;
        }

        /// <summary>
        /// Counts as active each user of the mandator who has at least one transaction with
        /// StartDateTime in (StartDate, EndDate]; the IsActive flag plays no part here. Users
        /// without such a transaction are counted as inactive.
        /// </summary>
        public List<UserForReportModel> GetActiveInactiveUsers(ModelForUserReport modelForUserReport)
        {
            List<UserForReportModel> listPercentageOfUsers = new List<UserForReportModel>();
            var users = _unitOfWork.UserRepository.GetAll();

            // A null model gives an empty list; with a model present two entries are always added,
            // even when the mandator has no users.
            if (modelForUserReport != null)
            {
                //Filter by mandator
                users = users.Where(u => u.MandatorGuid.ToString() == modelForUserReport.MandatorGuid);
                // This total is the denominator for both percentages, so active plus inactive
                // always equals it.
                var countOfUsers = users.Count();
                var countActiveUsers = 0;
                var countInactiveUsers = 0;
                // The transaction filter is defined once and reused for every user; each user's
                // check below runs its own count against it.
                var transactions = _unitOfWork.TransactionRepository.GetAll().Where(t => t.StartDateTime > modelForUserReport.StartDate && t.StartDateTime <= modelForUserReport.EndDate);
                foreach (var user in users)
                {
                    // For example, with three users where only the first has transactions in the
                    // period, the loop ends with one active and two inactive.
                    var tr = transactions.Where(t => t.UserId == user.Id);
                    if (tr.Count() > 0)
                    {
                        //user with transactions in period
                        countActiveUsers++;
                    }
                    else
                        countInactiveUsers++;
                }

                // When the mandator has no users both percentages are set to 0 instead of dividing
                // by zero, so the two entries still appear with count 0 and percentage 0.
                decimal percentageisNotActive = countOfUsers != 0 ? Math.Round((countInactiveUsers * 100) / (decimal)countOfUsers, 2) : 0;
                decimal percentageIsActive = countOfUsers != 0 ? Math.Round(((decimal)(countActiveUsers * 100)) / (decimal)countOfUsers, 2) : 0;
                listPercentageOfUsers.Add(new UserForReportModel
                {
                    percentage = percentageIsActive,
                    UserType = "reports.ActiveUsers",
                    count = countActiveUsers
                });
                listPercentageOfUsers.Add(new UserForReportModel
                {
                    percentage = percentageisNotActive,
                    UserType = "reports.InactiveUsers",
                    count = countInactiveUsers
                });
            }

            // Entry order matches GetPercentageOfUsers: active first, then inactive.
            return listPercentageOfUsers;
        }


        /// <summary>
        /// Produces a cumulative registration curve: each point is the number of matching users
        /// registered up to and including that point's bucket. The bucket size depends on
        /// FilterType: days for lastWeek, weeks of the month for lastMonth, and months for anything
        /// else. A null model returns an empty list without running any query.
        /// </summary>
        public List<RegisteredUsersModelForReport> GetBehaviorUsers(ModelForUserReport modelForUserReport)
        {
            List<RegisteredUsersModelForReport> listWithCountByDay = new List<RegisteredUsersModelForReport>();
            // Only completed registrations with a registration time are counted, and the ordering
            // by RegistrationTime is what keeps the month groups further down in time order.
            IQueryable<AspNetUser> users = _unitOfWork.UserRepository.GetAll().Where(u => u.RegistrationTime != null && u.PendingRegistration == false).OrderBy(u => u.RegistrationTime);
            if (modelForUserReport != null)
            {
                // An unrecognised TypeUser value applies no IsActive filter, so both active and
                // inactive users are counted.
                if (modelForUserReport.TypeUser != null)
                {
                    if (modelForUserReport.TypeUser == UserTypeEnum.ActiveUsers.ToString())
                    {
                        users = users.Where(u => u.IsActive == true);
                    }
                    else if (modelForUserReport.TypeUser == UserTypeEnum.InactiveUsers.ToString())
                    {
                        users = users.Where(u => u.IsActive == false);
                    }
                }
                //Filter by mandator
                users = users.Where(u => u.MandatorGuid.ToString() == modelForUserReport.MandatorGuid);

                #region filter Date
                // In this branch StartDate and EndDate give the days to plot, one point per day.
                if (modelForUserReport.FilterType == PeriodTypeEnum.lastWeek.ToString())
                {
                    List<DateTime> weekDates = new List<DateTime>();
                    // EndDate itself is not a point. For a span from midnight on the 1st to
                    // midnight on the 8th the list holds the 1st to the 7th, seven points.
                    for (DateTime oDate = Convert.ToDateTime(modelForUserReport.StartDate); oDate < Convert.ToDateTime(modelForUserReport.EndDate); oDate = oDate.AddDays(1))
                    {
                        weekDates.Add(oDate);
                    }

                    // The first point is the baseline of everyone registered up to the end of the
                    // first date; later points add each day's registrations to it. If the date range
                    // is empty, FirstOrDefault gives DateTime.MinValue and this one point is still added.
                    var firstDayEnd = weekDates.FirstOrDefault().Date.AddDays(1);
                    var countByDay = users.Where(u => u.RegistrationTime < firstDayEnd).Count();
                    // The first point is labelled with the first date's day, its month key and its
                    // year.
                    var dateByDay = new DateObject { Day = weekDates.FirstOrDefault().Day, Month = CheckValueOfMonth(weekDates.FirstOrDefault().Month), Year = weekDates.FirstOrDefault().Year };
                    listWithCountByDay.Add(new RegisteredUsersModelForReport { Date = dateByDay, Count = countByDay });

                    // Starts at the second date because the first one already holds the baseline
                    // total.
                    for (int i = 1; i < weekDates.Count(); i++)
                    {

                        var currentDay = weekDates.ElementAt(i);
                        // Registrations are matched to the day by their year, month and day parts,
                        // so the time of day does not matter.
                        var usersInDay = users.Where(u => u.RegistrationTime.Value.Day == currentDay.Day && u.RegistrationTime.Value.Month == currentDay.Month && u.RegistrationTime.Value.Year == currentDay.Year).Count();
                        countByDay += usersInDay;
                        var dateByDay1 = new DateObject { Day = weekDates.ElementAt(i).Day, Month = CheckValueOfMonth(weekDates.ElementAt(i).Month), Year = weekDates.ElementAt(i).Year };
                        // Each point carries the running total rather than the day's own count. A
                        // baseline of 40 followed by 2 and 0 new users gives 40, 42, 42.
                        listWithCountByDay.Add(new RegisteredUsersModelForReport { Date = dateByDay1, Count = countByDay });
                    }
                    return listWithCountByDay;
                }
                else if (modelForUserReport.FilterType == PeriodTypeEnum.lastMonth.ToString())
                {

                    // Only the month of StartDate is used here; EndDate does not limit the buckets
                    // in this branch.
                    var year = modelForUserReport.StartDate.Value.Year;
                    var month = modelForUserReport.StartDate.Value.Month;
                    // Every day of that month, from the 1st to its last day, is listed so that
                    // each week of the month is visited at least once.
                    var weekDates = Enumerable.Range(1, DateTime.DaysInMonth(year, month)).Select(day => new DateTime(year, month, day));
                    List<WeekModel> weeks = new List<WeekModel>();
                    foreach (var date in weekDates)
                    {
                        // GetWeekNumber counts Monday-to-Sunday weeks inside the month, so the 1st
                        // is always in week 1.
                        int numberOfWeek = GetWeekNumber(date);
                        // FirstDayOfWeek returns the Monday on or before the date, which for the
                        // month's first days can fall in the previous month.
                        DateTime weekStart = FirstDayOfWeek(date);
                        int numberOfDays = 6;
                        // The first week of the month is clipped so that it starts on the 1st
                        // instead of a Monday in the previous month.
                        if (weekStart.Month != month)
                        {
                            weekStart = new DateTime(year, month, 1);
                            numberOfDays = numberOfDays - weekStart.Day + 1;
                        }
                        DateTime weekEnd = LastDayOfWeek(date, numberOfDays);
                        // The last week is clipped in the same way so that it ends on the last day
                        // of the month instead of a Sunday in the next month.
                        if (weekEnd.Month != month)
                        {
                            weekEnd = new DateTime(year, month, weekDates.Last().Day);
                        }
                        // Only the first date seen for each week number creates a bucket. Dates
                        // are visited in ascending order, so the start and end stored for a week
                        // come from its earliest day.
                        if (weeks.Where(week => week.WeekNumber == numberOfWeek).Count() == 0)
                        {
                            weeks.Add(new WeekModel { WeekNumber = numberOfWeek, StartDate = weekStart, EndDate = weekEnd });
                        }
                    }
                    // The baseline counts users registered up to and including StartDate itself.
                    var lastMonthCount = users.Where(u => u.RegistrationTime <= modelForUserReport.StartDate).Count();
                    foreach (var week in weeks)
                    {
                        // Truncating both sides to the date compares whole days, so a registration
                        // at any time on the week's last day still falls inside that week.
                        var countInWeek = users.Where(u => (EntityFunctions.TruncateTime(u.RegistrationTime) >= EntityFunctions.TruncateTime(week.StartDate) && EntityFunctions.TruncateTime(u.RegistrationTime) <= EntityFunctions.TruncateTime(week.EndDate))).Count();
                        lastMonthCount = lastMonthCount + countInWeek;
                        var weekOfMonth = new DateObject { WeekNumber = week.WeekNumber, Month = CheckValueOfMonth(month), Year = year };
                        listWithCountByDay.Add(new RegisteredUsersModelForReport { Date = weekOfMonth, Count = lastMonthCount });
                    }
                    return listWithCountByDay;
                }
                else//lastYear, lastQuarter
                {
                    // This branch handles any other FilterType value as well as an empty one, and
                    // buckets by calendar month.
                    List<string> datesForCount = new List<string>();
                    int lastDayCount = 0;
                    // With a period type present, a baseline of earlier registrations is counted
                    // so the curve starts at the total before the period; without one the curve
                    // starts at zero.
                    if (!string.IsNullOrEmpty(modelForUserReport.FilterType))
                    {
                        if (modelForUserReport.StartDate != null)
                        {
                            // The baseline is taken before the query is narrowed below, so it
                            // still sees users registered before the period.
                            lastDayCount = users.Where(u => u.RegistrationTime <= modelForUserReport.StartDate).Count();
                            // Only StartDate is checked here; EndDate is used as it is in the
                            // comparison.
                            users = users.Where(u => u.RegistrationTime > modelForUserReport.StartDate && u.RegistrationTime <= modelForUserReport.EndDate);
                        }
                    }
                    else
                    {
                        if (modelForUserReport.StartDate != null && modelForUserReport.EndDate != null)
                        {
                            // Without a period type both ends must be set, or every matching user
                            // is bucketed with no date limit.
                            users = users.Where(u => u.RegistrationTime > modelForUserReport.StartDate && u.RegistrationTime <= modelForUserReport.EndDate);
                        }
                    }


                    // If no user falls in the period, no points are added, not even the baseline.
                    if (users.Count() > 0)
                    {
                        foreach (var user in users)
                        {
                            if (user.RegistrationTime != null)
                            {
                                int year = user.RegistrationTime.Value.Year;
                                string NameOfValueMonth = CheckValueOfMonth(user.RegistrationTime.Value.Month);
                                string date = NameOfValueMonth + " " + year;
                                datesForCount.Add(date);
                            }
                        }
                        // The key string has the form of a month key, a space and the year.
                        // Grouping keeps the order of first appearance, and the users were ordered
                        // by registration time, so the groups come out in time order.
                        var groupByMonths = datesForCount.GroupBy(date => date).Select(g => new { date = g.Key, count = g.Count() });
                        // Months with no registrations get no point, so the running total only
                        // steps at months that appear in the groups.
                        var prevCount = lastDayCount;
                        foreach (var date in groupByMonths)
                        {
                            prevCount += date.count;
                            // The month key holds no space, so the split yields exactly two parts:
                            // the key and the year digits. A baseline of 10 followed by groups of
                            // 3 and 5 produces points of 13 and 18.
                            var str = date.date.Split(' ');
                            var monthPrint = str[0];
                            var year = Convert.ToInt32(str[1]);
                            DateObject d2 = new DateObject { Month = monthPrint, Year = year };

                            listWithCountByDay.Add(new RegisteredUsersModelForReport { Date = d2, Count = prevCount });
                        }

                    }
                }
                #endregion
            }
            // Reached when the model is null or the month branch has finished; the day and week
            // branches return earlier.
            return listWithCountByDay;
        }

        /// <summary>
        /// Returns the Monday on or before the date, keeping its time of day.
        /// </summary>
        public static DateTime FirstDayOfWeek(DateTime date)
        {
            DayOfWeek firstDay = DayOfWeek.Monday;
            // Monday is 1 in DayOfWeek, so diff is 1 minus the weekday number. A Wednesday (3)
            // gives -2, and a Monday gives 0.
            int diff = (int)firstDay - (int)date.DayOfWeek;
            // Only Sunday (0) gives a positive diff of 1; subtracting 7 turns it into -6, so a
            // Sunday maps back to the Monday six days earlier instead of forward to the next day.
            if (diff > 0)
            {
                diff -= 7;
            }
            DateTime weekStart = date.AddDays(diff);
            return weekStart;
        }

        /// <summary>
        /// Returns the Monday of the date's week plus numberOfDays days. Passing 6 gives the Sunday
        /// that ends the week.
        /// </summary>
        public static DateTime LastDayOfWeek(DateTime date, int numberOfDays)
        {
            DateTime weekEnd = FirstDayOfWeek(date).AddDays(numberOfDays);
            return weekEnd;
        }

        /// <summary>
        /// Maps a month number 1 to 12 to a key string of the form ReportMonths followed by a short
        /// month name.
        /// </summary>
        public string CheckValueOfMonth(int month)
        {
            string monthResult = "ReportMonths.Jan";
            switch (month)
            {
                case 1:
                    monthResult = "ReportMonths.Jan";
                    break;
                case 2:
                    monthResult = "ReportMonths.Feb";
                    break;
                case 3:
                    monthResult = "ReportMonths.Mar";
                    break;
                case 4:
                    monthResult = "ReportMonths.Apr";
                    break;
                case 5:
                    monthResult = "ReportMonths.May";
                    break;
                case 6:
                    monthResult = "ReportMonths.Jun";
                    break;
                case 7:
                    monthResult = "ReportMonths.Jul";
                    break;
                case 8:
                    monthResult = "ReportMonths.Aug";
                    break;
                case 9:
                    monthResult = "ReportMonths.Sept";
                    break;
                case 10:
                    monthResult = "ReportMonths.Oct";
                    break;
                case 11:
                    monthResult = "ReportMonths.Nov";
                    break;
                case 12:
                    monthResult = "ReportMonths.Dec";
                    break;
                // Any value outside 1 to 12 falls back to the January key instead of throwing.
                default:
                    monthResult = "ReportMonths.Jan";
                    break;
            }

            return monthResult;
        }

        /// <summary>
        /// Returns one row per user for the user list report. Callers must pass a non-null model,
        /// because TypeUser is read before anything else. Missing names, phone numbers and e-mail
        /// addresses appear as a dash, and a user with no role shows the pending key.
        /// </summary>
        public List<ActiveUserModel> GetListOfUsers(ModelForUserReport modelForUserReport)
        {
            List<ActiveUserModel> listOfUsers = new List<ActiveUserModel>();
            //App users
            if (modelForUserReport.TypeUser == UserTypeEnum.AppUsers.ToString())
            {
                // The AppUsers branch lists the users of the mandator who have no transaction with
                // StartDateTime in (StartDate, EndDate]; it ignores PendingRegistration and
                // IsActive.
                var users = _unitOfWork.UserRepository.GetAll().Where(u => u.MandatorGuid.ToString() == modelForUserReport.MandatorGuid);
                // The same transaction filter is applied to every user in the loop below, and each
                // user's check runs its own count.
                var transactions = _unitOfWork.TransactionRepository.GetAll().Where(t => t.StartDateTime > modelForUserReport.StartDate && t.StartDateTime <= modelForUserReport.EndDate);
                foreach (var user in users)
                {
                    var tr = transactions.Where(t => t.UserId == user.Id);
                    // Only users with zero transactions in the period are added in this branch.
                    if (tr.Count() == 0)
                    {
                        // The first role found is shown; if a user has several roles, the others
                        // do not appear in the row.
                        listOfUsers.Add(new ActiveUserModel
                        {
                            UserName = user.UserName,
                            FirstName = user.FirstName != null ? user.FirstName : "-",
                            LastName = user.LastName != null ? user.LastName : "-",
                            PhoneNumber = user.PhoneNumber != null ? user.PhoneNumber : "-",
                            Email = user.Email != null ? user.Email : "-",
                            RoleName = user.AspNetRoles.Count > 0 ? user.AspNetRoles.FirstOrDefault().Name : "reports.Pending",
                            IsActive = user.IsActive,
                            RegistrationTime = user.RegistrationTime
                        });
                    }
                }
            }
            else
            {
                // Every other user type starts from all users ordered by registration time, and
                // that ordering carries through the filters below into the returned list.
                IQueryable<AspNetUser> allUsers = _unitOfWork.UserRepository.GetAll().OrderBy(u => u.RegistrationTime);
                if (modelForUserReport != null)
                {
                    if (modelForUserReport.TypeUser != null)
                    {
                        // RegisteredUsers only drops pending registrations. The active and
                        // inactive filters below are a separate choice, so RegisteredUsers itself
                        // never filters on IsActive.
                        if (modelForUserReport.TypeUser == UserTypeEnum.RegisteredUsers.ToString())
                        {
                            allUsers = allUsers.Where(u => u.PendingRegistration == false);
                        }
                        //Filter by IsActive
                        if (modelForUserReport.TypeUser == UserTypeEnum.ActiveUsers.ToString())
                        {
                            // For ActiveUsers and InactiveUsers, pending registrations are not
                            // excluded here.
                            allUsers = allUsers.Where(u => u.IsActive == true);
                        }
                        else if (modelForUserReport.TypeUser == UserTypeEnum.InactiveUsers.ToString())
                        {
                            allUsers = allUsers.Where(u => u.IsActive == false);
                        }

                    }
                    //Filter by mandator
                    allUsers = allUsers.Where(u => u.MandatorGuid.ToString() == modelForUserReport.MandatorGuid);

                    //Filter Date shows in last period
                    if (!string.IsNullOrEmpty(modelForUserReport.TypeUser))
                    {
                        // For the four named periods only the end bound is applied, so the list
                        // holds everyone registered up to EndDate. This matches the cumulative
                        // totals drawn by GetBehaviorUsers, which start from users registered
                        // before the period.
                        if (modelForUserReport.FilterType == PeriodTypeEnum.lastWeek.ToString() || modelForUserReport.FilterType == PeriodTypeEnum.lastMonth.ToString() || modelForUserReport.FilterType == PeriodTypeEnum.lastQuarter.ToString() || modelForUserReport.FilterType == PeriodTypeEnum.lastYear.ToString())
                        {
                            if (modelForUserReport.EndDate.HasValue)
                                allUsers = allUsers.Where(u => u.RegistrationTime <= modelForUserReport.EndDate);
                        }
                        else
                        {
                            // Any other period type needs both bounds and lists only users
                            // registered in (StartDate, EndDate].
                            if (modelForUserReport.StartDate.HasValue && modelForUserReport.EndDate.HasValue)
                            {
                                allUsers = allUsers.Where(u => u.RegistrationTime > modelForUserReport.StartDate && u.RegistrationTime <= modelForUserReport.EndDate);
                            }
                        }
                    }
                    else
                    {
                        // Without a user type the same open-start, closed-end window is used, and
                        // only when both ends are set.
                        if (modelForUserReport.StartDate.HasValue && modelForUserReport.EndDate.HasValue)
                        {
                            allUsers = allUsers.Where(u => u.RegistrationTime > modelForUserReport.StartDate && u.RegistrationTime <= modelForUserReport.EndDate);
                        }
                    }

                }

                // Enumerating the query runs it once here; each row is built from the loaded user
                // and its roles.
                foreach (var user in allUsers)
                {
                    listOfUsers.Add(new ActiveUserModel
                    {
                        UserName = user.UserName,
                        FirstName = user.FirstName != null ? user.FirstName : "-",
                        LastName = user.LastName != null ? user.LastName : "-",
                        PhoneNumber = user.PhoneNumber != null ? user.PhoneNumber : "-",
                        Email = user.Email != null ? user.Email : "-",
                        RoleName = user.AspNetRoles.Count > 0 ? user.AspNetRoles.FirstOrDefault().Name : "reports.Pending",
                        IsActive = user.IsActive,
                        RegistrationTime = user.RegistrationTime
                    });
                }
            }

            // An empty list means no user matched; no error is raised for an unknown TypeUser.
            return listOfUsers;
        }


        /// <summary>
        /// Builds a price chart: one series per station listing the unit price of each product,
        /// plus a shared, sorted list of product categories. After the padding step below, every
        /// station's list has one entry per category code, in the same order, so positions line up
        /// across series.
        /// </summary>
        public PricesForAllStationsModel GetPricesPerStations(StationsGuidModel StationsGuid)
        {
            PricesForAllStationsModel pricesForAllStations = new PricesForAllStationsModel();
            List<PricesPerStation> listOfPricesPerStation = new List<PricesPerStation>();
            List<Guid> listofStationsGuid = new List<Guid>();
            List<ProductDetailsModel> listofallCategories = new List<ProductDetailsModel>();
            // An explicit station list from the caller wins; otherwise the first three stations of
            // the mandator by name are used, leaving out charging stations.
            if (StationsGuid.StationsGuid != null)
            {
                listofStationsGuid = StationsGuid.StationsGuid;
            }
            else
            {
                //take three stations
                var parentStations = _unitOfWork.StationRepository.GetAll().Where(s => s.MandatorGuid == StationsGuid.MandatorGuid && s.StationType != StationTypeEnum.ChargingStation.ToString()).OrderBy(s => s.Name).Take(3);
                // Take(3) limits the query, so fewer than three GUIDs are collected when the
                // mandator has fewer matching stations.
                foreach (var st in parentStations)
                {
                    Guid guid = st.Guid;
                    listofStationsGuid.Add(guid);
                }

            }

            // Precondition: every GUID must match a stored station, since the station's terminals
            // are read directly from the lookup result.
            foreach (var StationGuid in listofStationsGuid)
            {
                // Each station is loaded with its own query inside the loop.
                var station = _unitOfWork.StationRepository.GetAll().Where(s => s.Guid == StationGuid).FirstOrDefault();
                List<ProductDetails> listProducts = new List<ProductDetails>();
                // Products are reached by walking terminals, then pumps, then product-pump links,
                // so a product offered on several pumps is collected once per link.
                var terminals = station.Terminals;
                foreach (var terminal in terminals)
                {
                    var pumps = terminal.Pumps;
                    foreach (var pump in pumps)
                    {
                        var productPumpLinks = pump.ProductPumpLinks;
                        foreach (var prPumpLink in productPumpLinks)
                        {
                            var product = prPumpLink.Product;

                            // The price is the product's unit price, so repeated links to the same
                            // product always carry the same value.
                            listProducts.Add(new ProductDetails { Price = product.UnitPrice, ProductName = product.AdditionalProductInfo, ProductCode = product.ProductCode });
                            // Categories are gathered across all stations so that products missing
                            // from one station still appear as columns.
                            listofallCategories.Add(new ProductDetailsModel { ProductCode = product.ProductCode, ProductName = product.AdditionalProductInfo });
                        }
                    }
                }
                //take distinct by product code
                listOfPricesPerStation.Add(new PricesPerStation { StationName = station.Name, ProductDetails = listProducts.GroupBy(pD => new { pD.ProductCode, pD.ProductName }).Select(r => r.FirstOrDefault()).ToList() });
            }
            //take distinct by product code
            var CategoriesList = listofallCategories.GroupBy(c => new { c.ProductCode, c.ProductName }).Select(c => c.FirstOrDefault());

            // For example, if station A has codes 1 and 2 and station B has 2 and 3, the
            // categories are 1, 2 and 3; A gets a null-priced entry for 3, B gets one for 1, and
            // both end up ordered 1, 2, 3.
            foreach (ProductDetailsModel category in CategoriesList)
            {
                foreach (var station in listOfPricesPerStation)
                {
                    // Presence is checked by product code alone, while the distinct steps group by
                    // code and name together.
                    if (!station.ProductDetails.Any(d => d.ProductCode == category.ProductCode))
                    {
                        station.ProductDetails.Add(new ProductDetails { Price = null, ProductCode = category.ProductCode, ProductName = category.ProductName });
                    }
                    // Re-sorting after each possible insert keeps every station's list in
                    // product-code order, which matches the order of Categories set below.
                    station.ProductDetails = station.ProductDetails.OrderBy(p => p.ProductCode).ToList();
                }

            }

            pricesForAllStations.Series = listOfPricesPerStation;
            // Categories is sorted by the same key as each station's list, so index i of a series
            // refers to category i.
            pricesForAllStations.Categories = CategoriesList.OrderBy(c => c.ProductCode).ToList();
            return pricesForAllStations;
        }

        /// <summary>
        /// Returns a flat price table with one row per product-pump link, carrying the station
        /// name, the terminal's workstation ID, the pump identifier, the product name and its unit
        /// price. Unlike the price chart, rows are not deduplicated, so a product on four pumps
        /// gives four rows.
        /// </summary>
        public List<StationsForPriceReport> GetListOfStations(StationsGuidModel StationsGuidModel)
        {
            List<StationsForPriceReport> stations = new List<StationsForPriceReport>();
            List<Guid> listofStationsGuid = new List<Guid>();
            // Stations are chosen exactly as in the price chart: the caller's GUIDs, or otherwise
            // the first three non-charging stations of the mandator by name.
            if (StationsGuidModel.StationsGuid != null)
            {
                listofStationsGuid = StationsGuidModel.StationsGuid;
            }
            else
            {
                //take three stations
                var parentStations = _unitOfWork.StationRepository.GetAll().Where(s => s.MandatorGuid == StationsGuidModel.MandatorGuid && s.StationType != StationTypeEnum.ChargingStation.ToString()).OrderBy(s => s.Name).Take(3);
                foreach (var st in parentStations)
                {
                    Guid guid = st.Guid;
                    listofStationsGuid.Add(guid);
                }

            }
            // As in the price chart, each GUID must match a stored station.
            foreach (var StationGuid in listofStationsGuid)
            {
                var station = _unitOfWork.StationRepository.GetAll().Where(s => s.Guid == StationGuid).FirstOrDefault();
                var terminals = station.Terminals;
                foreach (var terminal in terminals)
                {
                    var pumps = terminal.Pumps;
                    foreach (var pump in pumps)
                    {
                        var productPumpLinks = pump.ProductPumpLinks;
                        foreach (var prPumpLink in productPumpLinks)
                        {
                            var product = prPumpLink.Product;
                            // A new row object is created for every link, so rows never share
                            // state.
                            StationsForPriceReport stationsForPriceReport = new StationsForPriceReport();
                            stationsForPriceReport.StationName = station.Name;
                            stationsForPriceReport.MachineNumber = terminal.WorkstationID;
                            stationsForPriceReport.PumpName = pump.PumpIdentifier;
                            stationsForPriceReport.ProductName = product.AdditionalProductInfo;
                            stationsForPriceReport.Price = product.UnitPrice;
                            stations.Add(stationsForPriceReport);
                        }
                    }
                }
            }


            // Row order follows the navigation from station to terminal to pump to link.
            return stations;
        }


        /// <summary>
        /// Returns the week of the month the date falls in, where weeks run Monday to Sunday and
        /// week 1 is the one containing the 1st. The result agrees with GetDatesOfWeek for the same
        /// month.
        /// </summary>
        public static int GetWeekNumber(DateTime StartDateTime)
        {
            // Midnight on the 1st of the date's own month is the reference point for the count.
            var tempDate = new DateTime(StartDateTime.Year, StartDateTime.Month, 1);
            // Moves the date forward to the Sunday that ends its week; a Sunday is left unchanged
            // because the next day is already a Monday.
            while (StartDateTime.Date.AddDays(1).DayOfWeek != DayOfWeek.Monday)
                StartDateTime = StartDateTime.AddDays(1);

            // The whole days from the 1st to that Sunday, divided by 7 and truncated, give the
            // number of full weeks, and adding 1 makes the count start at 1. If the 1st is a
            // Wednesday, the 3rd moves to Sunday the 5th: 4 days, 4/7 truncates to 0, week 1. The
            // 6th moves to the 12th: 11 days gives 1, week 2.
            int month = (int)Math.Truncate(StartDateTime.Subtract(tempDate).TotalDays / 7f) + 1;
            return month;
        }

        #region dashboard
        /// <summary>
        /// Counts one day's transactions for the mandator per hour of the day, with one entry for
        /// each HoursPerDay value, including hours with a count of 0.
        /// </summary>
        public List<StatisticTransactionPerHours> GetTransactionCountCurrentDay(StatisticReportModel StatisticReportModel)
        {
            List<StatisticTransactionPerHours> transactionsStat = new List<StatisticTransactionPerHours>();
            if (StatisticReportModel != null)
            {
                List<TransactionView> transactions = new List<TransactionView>();
                // Because of the null check, a CurrentDate without a value goes no further, and
                // the method returns an empty list.
                if (StatisticReportModel.CurrentDate != null || StatisticReportModel.CurrentDate > DateTime.MinValue)
                {
                    // The day is matched on the stored year, month and day parts, and ToList loads
                    // all matching rows into memory before the hour conversion.
                    transactions = _unitOfWork.TransactionViewRepository.GetAll().Where(t => t.MandatorGuid == StatisticReportModel.MandatorGuid && ((t.StartDateTime.Value.Year == StatisticReportModel.CurrentDate.Value.Year) && (t.StartDateTime.Value.Month == StatisticReportModel.CurrentDate.Value.Month) && (t.StartDateTime.Value.Day == StatisticReportModel.CurrentDate.Value.Day))).OrderBy(t => t.StartDateTime).ToList();
                    foreach (var transaction in transactions)
                    {
                        DateTime? hourDate = transaction.StartDateTime;
                        // Stored times are marked as UTC and converted to the server's local time,
                        // then written back onto the loaded objects. With the server at UTC+2, a
                        // transaction stored at 23:30 on the chosen day is counted under hour 1.
                        DateTime uDate = DateTime.SpecifyKind(hourDate.Value, DateTimeKind.Utc);
                        DateTime localDate = uDate.ToLocalTime();
                        transaction.StartDateTime = localDate;
                    }

                    // Enum.GetValues returns the values sorted by their numbers, so the hour
                    // entries come out in ascending order.
                    var hoursOfDay = Enum.GetValues(typeof(HoursPerDay));
                    foreach (var hourValue in hoursOfDay)
                    {
                        int intHour = (int)hourValue;

                        // Hours are compared on the converted local time, so every transaction
                        // counted here has already gone through the conversion above.
                        var groupByHour = transactions.Where(t => t.StartDateTime.Value.Hour == intHour);
                        var countTrStat = groupByHour.ToList().Count;
                        transactionsStat.Add(new StatisticTransactionPerHours { Count = countTrStat, Hour = intHour });

                    }

                }
            }

            return transactionsStat;
        }

        /// <summary>
        /// Averages transactions per hour of day across [StartDate, EndDate), using local times.
        /// Only days that have at least one transaction take part in the average, so days with none
        /// do not pull it down.
        /// </summary>
        public List<StatisticTransactionPerHours> GetTransactionCountPeriod(StatisticReportModel StatisticReportModel)
        {
            List<StatisticTransactionPerHours> transactionsAvg = new List<StatisticTransactionPerHours>();
            List<TransactionView> transactions = new List<TransactionView>();
            List<StatisticTransactionPerHours> transactionsStat = new List<StatisticTransactionPerHours>();
            if (StatisticReportModel != null)
            {
                var hoursOfDay = Enum.GetValues(typeof(HoursPerDay));

                if (StatisticReportModel.StartDate.HasValue && StatisticReportModel.EndDate.HasValue)
                {
                    // The range is closed at the start and open at the end. Without both dates the
                    // transaction list stays empty and the result is empty.
                    transactions = _unitOfWork.TransactionViewRepository.GetAll().Where(t => t.MandatorGuid == StatisticReportModel.MandatorGuid && (t.StartDateTime >= StatisticReportModel.StartDate && t.StartDateTime < StatisticReportModel.EndDate)).OrderBy(t => t.StartDateTime).ToList();
                }
                // The same UTC-to-local conversion as in the single-day report is applied,
                // overwriting StartDateTime on the loaded objects.
                foreach (var transaction in transactions)
                {
                    DateTime? hourDate = transaction.StartDateTime;
                    DateTime uDate = DateTime.SpecifyKind(hourDate.Value, DateTimeKind.Utc);
                    DateTime localDate = uDate.ToLocalTime();
                    transaction.StartDateTime = localDate;
                }
                // Days are keyed by calendar date, taken after the conversion to local time.
                IEnumerable<DateTime> ListOfDays = transactions.Select(c => c.StartDateTime.Value.Date).Distinct(); //list of days who have transactions
                // Each local calendar date with transactions gives one full set of hour entries,
                // with zeros for quiet hours.
                foreach (var day in ListOfDays)
                {
                    // Only the day of the month is stored on each entry, but grouping below uses
                    // only the hour, so entries from different months do not need to be told
                    // apart.
                    var trDay = transactions.Where(t => t.StartDateTime.Value.Date == day).ToList();
                    foreach (var hourValue in hoursOfDay)
                    {
                        int intHour = (int)hourValue;
                        var groupByHour1 = trDay.Where(t => t.StartDateTime.Value.Hour == intHour);

                        var count = groupByHour1.Count();
                        // For a period with 3 active days, every hour gets 3 entries here.
                        transactionsStat.Add(new StatisticTransactionPerHours { Day = day.Day, Hour = intHour, Count = count });

                    }
                }
            }
            //group transaction by hour 
            var hourAvg = transactionsStat.GroupBy(l => l.Hour).Select(g => new { Hour = g.Key, Count = g.Average(l => l.Count) });
            // Every hour's average uses the same divisor: the number of days that had
            // transactions.
            foreach (var hourValue in hourAvg)
            {
                // Convert.ToInt32 rounds the double average to the nearest integer, with halves
                // going to the even neighbour. Counts of 2, 0 and 5 average to 2.33 and give 2; an
                // average of 2.5 gives 2, and 3.5 gives 4.
                transactionsAvg.Add(new StatisticTransactionPerHours { Hour = hourValue.Hour, Count = Convert.ToInt32(hourValue.Count) });
            }

            return transactionsAvg;
        }

        /// <summary>
        /// Averages transactions per weekday over [StartDate, EndDate). Each calendar date that
        /// has transactions gives one count, and these counts are averaged per weekday. Unlike the
        /// hourly reports, no local-time conversion is applied here. Weekdays without transactions
        /// are absent from the result.
        /// </summary>
        public List<StatisticTransactionsPerDays> GetTransactionsPerDays(StatisticReportModel StatisticReportModel)
        {
            List<StatisticTransactionsPerDays> transactionsAvg = new List<StatisticTransactionsPerDays>();
            List<StatisticTransactionsPerDays> transactions = new List<StatisticTransactionsPerDays>();
            if (StatisticReportModel != null)
            {
                if (StatisticReportModel.StartDate.HasValue && StatisticReportModel.EndDate.HasValue)
                {
                    // Only StartDateTime is projected and loaded, ordered, and kept in memory for
                    // the counting loops below.
                    var onlyTrsDates = _unitOfWork.TransactionViewRepository.GetAll().Where(t => t.MandatorGuid == StatisticReportModel.MandatorGuid && (t.StartDateTime >= StatisticReportModel.StartDate && t.StartDateTime < StatisticReportModel.EndDate)).Select(t => new { t = t.StartDateTime }).OrderBy(tr => tr.t).ToList();
                    // A weekday is counted only when the name of a DaysPerWeek member equals the
                    // name of the transaction's DayOfWeek.
                    var daysOfWeek = Enum.GetValues(typeof(DaysPerWeek));
                    // These are the distinct stored calendar dates that have at least one
                    // transaction.
                    IEnumerable<DateTime> daysInPeriod = onlyTrsDates.Select(t => t.t.Value.Date).Distinct();
                    foreach (var dayValue in daysOfWeek)
                    {
                        foreach (var day in daysInPeriod)
                        {
                            DateTime dayDate = day;
                            // Each date has exactly one weekday, so for a given date this count is
                            // nonzero for at most one DaysPerWeek member.
                            var countByDay = onlyTrsDates.Where(t => t.t.Value.DayOfWeek.ToString() == dayValue.ToString() && t.t.Value.Date == dayDate).Count();
                            if (countByDay > 0)
                            {
                                // One entry per date, so a weekday seen on two dates with 4 and 7
                                // transactions gives two entries.
                                transactions.Add(new StatisticTransactionsPerDays { DayOfWeek = dayValue.ToString(), Count = countByDay });
                            }

                        }

                    }
                }
            }
            //group transaction by day of week
            var avg = transactions.GroupBy(g => g.DayOfWeek).Select(tr => new { DaysPerWeek = tr.Key, Average = tr.Average(g => g.Count) });
            foreach (var dayValue in avg)
            {
                // The average is rounded with Convert.ToInt32, halves to even: 4 and 7 average to
                // 5.5, which gives 6. The weekday name is prefixed to form the output key.
                transactionsAvg.Add(new StatisticTransactionsPerDays { DayOfWeek = "ReportsDays." + dayValue.DaysPerWeek.ToString(), Count = Convert.ToInt32(dayValue.Average) });
            }
            return transactionsAvg;
        }

        #endregion

        #region charts


        /// <summary>
        /// Builds up to three transaction-count charts, for stations, customers and products, each
        /// made of a shared category axis and one count series per selected item. Transactions are
        /// first filtered by mandator, payment flag, environment, date range and customer. A chart
        /// is produced only for each list the model supplies.
        /// </summary>
        public List<CountTransactionModelForChart> GetTransactionsDetailsForChart(ModelForTransactionChart ModelForTransactionChart)
        {
            List<CountTransactionModelForChart> listForcountTransaction = new List<CountTransactionModelForChart>();
            if (ModelForTransactionChart != null)
            {
                // Guid.Parse throws when the mandator string is missing or not in GUID format.
                Guid MandatorGuid = Guid.Parse(ModelForTransactionChart.MandatorGuid);
                var transactions = _unitOfWork.TransactionViewRepository.GetAll().Where(t => t.MandatorGuid == MandatorGuid).OrderBy(t => t.StartDateTime);
                // The projection keeps just the fields used for filtering and counting, so the
                // queries below run against this narrower shape.
                var groupTransactions = transactions.Select(t => new { t.StartDateTime, t.StationGuid, t.UserId, t.ProductCode, t.IsPSP, t.Environment, t.ExternalCustomer, t.Customer });
                if (ModelForTransactionChart.IsPSP.HasValue)
                {
                    groupTransactions = groupTransactions.Where(t => t.IsPSP == ModelForTransactionChart.IsPSP);
                }
                if (ModelForTransactionChart.Environment != null)
                {
                    string Outdoor = StationEnviromentEnum.Outdoor.ToString();
                    string Indoor = StationEnviromentEnum.Indoor.ToString();
                    if (ModelForTransactionChart.Environment == Outdoor)
                    {
                        // The Outdoor filter also keeps transactions with no environment set, so
                        // those count as outdoor. Any other environment value applies no filter.
                        groupTransactions = groupTransactions.Where(t => t.Environment == null || t.Environment == Outdoor);
                    }
                    else if (ModelForTransactionChart.Environment == Indoor)
                    {
                        groupTransactions = groupTransactions.Where(t => t.Environment == Indoor);
                    }

                }
                // Transactions are kept in [StartDateTime, EndDateTime), closed at the start and
                // open at the end.
                if (ModelForTransactionChart.StartDateTime != null && ModelForTransactionChart.EndDateTime != null)
                {
                    groupTransactions = groupTransactions.Where(t => t.StartDateTime >= ModelForTransactionChart.StartDateTime && t.StartDateTime < ModelForTransactionChart.EndDateTime);
                }
                // The CarEWallet external-customer filter takes precedence: when it is set, the
                // Customer value is ignored.
                if (ModelForTransactionChart.ExternalCustomer == FunctionsEnum.CarEWallet.ToString())
                {
                    groupTransactions = groupTransactions.Where(t => t.ExternalCustomer == ModelForTransactionChart.ExternalCustomer);
                }
                else if (ModelForTransactionChart.Customer != null)
                {
                    groupTransactions = groupTransactions.Where(t => t.Customer == ModelForTransactionChart.Customer);
                }

                // Categories are built from the union of all selected stations' transactions, so a
                // station with no transactions on a day still gets a 0 for that category.
                if (ModelForTransactionChart.Stations != null)
                {
                    List<SerieObject> series = new List<SerieObject>();
                    List<DateObject> categoriesForSeries = new List<DateObject>();
                    // Holds every matching transaction time across the selected stations; it is
                    // only used to decide which categories exist.
                    List<DateTime?> trDates = new List<DateTime?>();
                    foreach (StationReportModel station in ModelForTransactionChart.Stations)
                    {
                        var transactionsInStation = groupTransactions.Where(t => t.StationGuid == station.StationGuid);

                        foreach (var tr in transactionsInStation)
                        {
                            trDates.Add(tr.StartDateTime);
                        }

                    }
                    List<DateTime?> groupTransactionsByDate = new List<DateTime?>();
                    // For lastWeek and lastMonth, transactions are grouped by calendar day and one
                    // representative time per day is kept, ordered by date. The two branches group
                    // in the same way; they differ only later, in how categories are labelled.
                    if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastWeek.ToString())
                    {
                        //  This week: Dates as categories: (day, month, Year) increment by day
                        groupTransactionsByDate = trDates.GroupBy(o => new
                                                      {
                                                          day = o.Value.Day,
                                                          month = o.Value.Month,
                                                          year = o.Value.Year
                                                      }).Select(d => d.First()).OrderBy(d => d.Value.Date).ToList();
                    }
                    else if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastMonth.ToString())
                    {
                        groupTransactionsByDate = trDates.GroupBy(o => new
                                                      {
                                                          day = o.Value.Day,
                                                          month = o.Value.Month,
                                                          year = o.Value.Year
                                                      }).Select(d => d.First()).OrderBy(d => d.Value.Date).ToList();
                    }
                    else
                    {
                        // Any other period type groups by month and year, giving one category per
                        // month that has transactions.
                        groupTransactionsByDate = trDates.GroupBy(o => new
                                                      {
                                                          month = o.Value.Month,
                                                          year = o.Value.Year
                                                      }).Select(d => d.First()).OrderBy(d => d.Value.Date).ToList();
                    }

                    // At this point Month holds the month number as text; it is parsed back to a
                    // number when counting and turned into a key only at the end.
                    foreach (var group in groupTransactionsByDate)
                    {
                        string month = group.Value.Month.ToString();
                        int year = group.Value.Year;
                        if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastWeek.ToString())
                        {
                            //This week
                            int day = group.Value.Day;
                            categoriesForSeries.Add(new DateObject { Day = day, Month = month, Year = year });
                        }
                        else if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastMonth.ToString())
                        {
                            //This Month
                            int weekNumber = GetWeekNumber(group.Value);
                            categoriesForSeries.Add(new DateObject { WeekNumber = weekNumber, Month = month, Year = year });
                        }
                        else
                        {
                            categoriesForSeries.Add(new DateObject { Month = month, Year = year });
                        }
                    }

                    // Keeps the first category for each week number. Because the days were ordered
                    // by date, that is the earliest day's week, month and year.
                    if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastMonth.ToString())
                    {
                        categoriesForSeries = categoriesForSeries.GroupBy(c => c.WeekNumber)
                                               .Select(c => c.First()).ToList();

                    }
                    // Each series holds one count per category, in category order, so position i
                    // of every series lines up with category i.
                    foreach (var station in ModelForTransactionChart.Stations)
                    {
                        List<int> countForSerie1 = new List<int>();

                        foreach (var category in categoriesForSeries)
                        {
                            // Month is still the numeric text set above, which is why the key
                            // conversion must wait until counting is done.
                            int month = Convert.ToInt32(category.Month);
                            int year = Convert.ToInt32(category.Year);

                            if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastWeek.ToString())
                            {
                                var transactionsInDate = groupTransactions.Where(t => t.StationGuid == station.StationGuid && t.StartDateTime.Value.Month == month && t.StartDateTime.Value.Year == year && t.StartDateTime.Value.Day == category.Day);
                                var countTr = transactionsInDate.Count();
                                countForSerie1.Add(countTr);
                            }
                            else if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastMonth.ToString())
                            {
                                int weekNumber = category.WeekNumber;
                                // A week's count is the sum of the day counts for the dates
                                // GetDatesOfWeek returns for that week of the month, which match
                                // how GetWeekNumber assigned the category.
                                IEnumerable<DateTime> days = GetDatesOfWeek(month, year, weekNumber);
                                int countTr = 0;
                                foreach (DateTime date in days)
                                {
                                    var transactionsInDate = groupTransactions.Where(t => t.StationGuid == station.StationGuid && t.StartDateTime.Value.Month == month && t.StartDateTime.Value.Year == year && t.StartDateTime.Value.Day == date.Day);
                                    var c = transactionsInDate.Count();
                                    countTr = countTr + c;
                                }
                                countForSerie1.Add(countTr);

                            }
                            else
                            {
                                var transactionsInDate = groupTransactions.Where(t => t.StationGuid == station.StationGuid && t.StartDateTime.Value.Month == month && t.StartDateTime.Value.Year == year);
                                var count = transactionsInDate.Count();
                                countForSerie1.Add(count);
                            }

                        }
                        // Station series are named by the station name given in the request model.
                        series.Add(new SerieObject { CountTransaction = countForSerie1, StationName = station.StationName });
                    }
                    //CHange IEnumerable(DateTime) by string to CheckValue Month for charts- dashboard
                    foreach (var category in categoriesForSeries)
                    {
                        // Only now is the numeric month replaced by its key. Doing this before the
                        // counting loop would break the Convert.ToInt32 calls that read Month as a
                        // number.
                        category.Month = CheckValueOfMonth(Convert.ToInt32(category.Month));
                    }

                    var countTransactionModel = new CountTransactionsModel { Series = series, Categories = categoriesForSeries };
                    listForcountTransaction.Add(new CountTransactionModelForChart { CountTransactionModel = countTransactionModel, TypeChart = TypeChartEnum.StationsChart.ToString() });
                }
                // The customer chart repeats the station chart's steps, with categories and counts
                // taken from transactions whose UserId matches each requested customer.
                if (ModelForTransactionChart.Customers != null)
                {
                    List<SerieObject> series = new List<SerieObject>();
                    List<DateObject> categoriesForSeries = new List<DateObject>();
                    List<DateTime?> trDates = new List<DateTime?>();
                    foreach (CustomerReportModel customer in ModelForTransactionChart.Customers)
                    {
                        // Matching is by UserId here, while the Customer filter above compares the
                        // transaction's Customer field.
                        var transactionsInStation = groupTransactions.Where(t => t.UserId == customer.UserId);

                        foreach (var tr in transactionsInStation)
                        {
                            trDates.Add(tr.StartDateTime);
                        }

                    }
                    List<DateTime?> groupTransactionsByDate = new List<DateTime?>();
                    if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastWeek.ToString())
                    {
                        //  This week: Dates as categories: (day, month, Year) increment by day
                        groupTransactionsByDate = trDates.GroupBy(o => new
                                                      {
                                                          day = o.Value.Day,
                                                          month = o.Value.Month,
                                                          year = o.Value.Year
                                                      }).Select(d => d.First()).OrderBy(d => d.Value.Date).ToList();
                    }
                    else if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastMonth.ToString())
                    {
                        groupTransactionsByDate = trDates.GroupBy(o => new
                                                      {
                                                          day = o.Value.Day,
                                                          month = o.Value.Month,
                                                          year = o.Value.Year
                                                      }).Select(d => d.First()).OrderBy(d => d.Value.Date).ToList();
                    }
                    else
                    {
                        groupTransactionsByDate = trDates.GroupBy(o => new
                                                      {
                                                          month = o.Value.Month,
                                                          year = o.Value.Year
                                                      }).Select(d => d.First()).OrderBy(d => d.Value.Date).ToList();
                    }


                    foreach (var group in groupTransactionsByDate)
                    {
                        string month = group.Value.Month.ToString();
                        int year = group.Value.Year;
                        if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastWeek.ToString())
                        {

                            //This week
                            int day = group.Value.Day;
                            categoriesForSeries.Add(new DateObject { Day = day, Month = month, Year = year });
                        }
                        else if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastMonth.ToString())
                        {
                            //This Month
                            int weekNumber = GetWeekNumber(group.Value);
                            categoriesForSeries.Add(new DateObject { WeekNumber = weekNumber, Month = month, Year = year });
                        }
                        else
                        {
                            categoriesForSeries.Add(new DateObject { Month = month, Year = year });
                        }
                    }

                    if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastMonth.ToString())
                    {
                        categoriesForSeries = categoriesForSeries.GroupBy(c => c.WeekNumber)
                                               .Select(c => c.First()).ToList();

                    }
                    foreach (CustomerReportModel customer in ModelForTransactionChart.Customers)
                    {
                        List<int> countForSerie1 = new List<int>();

                        foreach (var category in categoriesForSeries)
                        {
                            int month = Convert.ToInt32(category.Month);
                            int year = Convert.ToInt32(category.Year);

                            if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastWeek.ToString())
                            {
                                var transactionsInDate = groupTransactions.Where(t => t.UserId == customer.UserId && t.StartDateTime.Value.Month == month && t.StartDateTime.Value.Year == year && t.StartDateTime.Value.Day == category.Day);
                                var countTr = transactionsInDate.Count();
                                countForSerie1.Add(countTr);
                            }
                            else if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastMonth.ToString())
                            {
                                int weekNumber = category.WeekNumber;
                                IEnumerable<DateTime> days = GetDatesOfWeek(month, year, weekNumber);
                                int countTr = 0;
                                foreach (DateTime date in days)
                                {
                                    var transactionsInDate = groupTransactions.Where(t => t.UserId == customer.UserId && t.StartDateTime.Value.Month == month && t.StartDateTime.Value.Year == year && t.StartDateTime.Value.Day == date.Day);
                                    var c = transactionsInDate.Count();
                                    countTr = countTr + c;
                                }
                                countForSerie1.Add(countTr);

                            }
                            else
                            {
                                var transactionsInDate = groupTransactions.Where(t => t.UserId == customer.UserId && t.StartDateTime.Value.Month == month && t.StartDateTime.Value.Year == year);
                                var count = transactionsInDate.Count();
                                countForSerie1.Add(count);
                            }

                        }
                        // Customer series are named by the customer value given in the request
                        // model.
                        series.Add(new SerieObject { CountTransaction = countForSerie1, CustomerName = customer.Customer });
                    }
                    //CHange IEnumerable(DateTime) by string to CheckValue Month for charts- dashboard
                    foreach (var category in categoriesForSeries)
                    {
                        category.Month = CheckValueOfMonth(Convert.ToInt32(category.Month));
                    }
                    var countTransactionModel = new CountTransactionsModel { Series = series, Categories = categoriesForSeries };
                    listForcountTransaction.Add(new CountTransactionModelForChart { CountTransactionModel = countTransactionModel, TypeChart = TypeChartEnum.CustomersChart.ToString() });
                }

                // The product chart follows the same steps again, matching transactions by product
                // code.
                if (ModelForTransactionChart.Products != null)
                {
                    List<SerieObject> series = new List<SerieObject>();
                    List<DateObject> categoriesForSeries = new List<DateObject>();
                    List<DateTime?> trDates = new List<DateTime?>();
                    foreach (ProductReportModel product in ModelForTransactionChart.Products)
                    {
                        // A transaction counts toward a product when its ProductCode equals the
                        // requested code.
                        var transactionsInStation = groupTransactions.Where(t => t.ProductCode == product.ProductCode);

                        foreach (var tr in transactionsInStation)
                        {
                            trDates.Add(tr.StartDateTime);
                        }

                    }
                    List<DateTime?> groupTransactionsByDate = new List<DateTime?>();
                    if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastWeek.ToString())
                    {
                        //  This week: Dates as categories: (day, month, Year) increment by day
                        groupTransactionsByDate = trDates.GroupBy(o => new
                                                      {
                                                          day = o.Value.Day,
                                                          month = o.Value.Month,
                                                          year = o.Value.Year
                                                      }).Select(d => d.First()).OrderBy(d => d.Value.Date).ToList();
                    }
                    else if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastMonth.ToString())
                    {
                        groupTransactionsByDate = trDates.GroupBy(o => new
                                                      {
                                                          day = o.Value.Day,
                                                          month = o.Value.Month,
                                                          year = o.Value.Year
                                                      }).Select(d => d.First()).OrderBy(d => d.Value.Date).ToList();
                    }
                    else
                    {
                        groupTransactionsByDate = trDates.GroupBy(o => new
                                                      {
                                                          month = o.Value.Month,
                                                          year = o.Value.Year
                                                      }).Select(d => d.First()).OrderBy(d => d.Value.Date).ToList();
                    }

                    foreach (var group in groupTransactionsByDate)
                    {
                        string month = group.Value.Month.ToString();
                        int year = group.Value.Year;
                        if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastWeek.ToString())
                        {

                            //This week
                            int day = group.Value.Day;
                            categoriesForSeries.Add(new DateObject { Day = day, Month = month, Year = year });
                        }
                        else if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastMonth.ToString())
                        {
                            //This Month
                            int weekNumber = GetWeekNumber(group.Value);
                            categoriesForSeries.Add(new DateObject { WeekNumber = weekNumber, Month = month, Year = year });
                        }
                        else
                        {
                            categoriesForSeries.Add(new DateObject { Month = month, Year = year });
                        }
                    }

                    if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastMonth.ToString())
                    {
                        categoriesForSeries = categoriesForSeries.GroupBy(c => c.WeekNumber)
                                               .Select(c => c.First()).ToList();

                    }
                    foreach (ProductReportModel product in ModelForTransactionChart.Products)
                    {
                        List<int> countForSerie1 = new List<int>();

                        foreach (var category in categoriesForSeries)
                        {
                            int month = Convert.ToInt32(category.Month);
                            int year = Convert.ToInt32(category.Year);

                            if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastWeek.ToString())
                            {
                                var transactionsInDate = groupTransactions.Where(t => t.ProductCode == product.ProductCode && t.StartDateTime.Value.Month == month && t.StartDateTime.Value.Year == year && t.StartDateTime.Value.Day == category.Day);
                                var countTr = transactionsInDate.Count();
                                countForSerie1.Add(countTr);
                            }
                            else if (ModelForTransactionChart.FilterType == PeriodTypeEnum.lastMonth.ToString())
                            {
                                int weekNumber = category.WeekNumber;
                                IEnumerable<DateTime> days = GetDatesOfWeek(month, year, weekNumber);
                                int countTr = 0;
                                foreach (DateTime date in days)
                                {
                                    var transactionsInDate = groupTransactions.Where(t => t.ProductCode == product.ProductCode && t.StartDateTime.Value.Month == month && t.StartDateTime.Value.Year == year && t.StartDateTime.Value.Day == date.Day);
                                    var c = transactionsInDate.Count();
                                    countTr = countTr + c;
                                }
                                countForSerie1.Add(countTr);

                            }
                            else
                            {
                                var transactionsInDate = groupTransactions.Where(t => t.ProductCode == product.ProductCode && t.StartDateTime.Value.Month == month && t.StartDateTime.Value.Year == year);
                                var count = transactionsInDate.Count();
                                countForSerie1.Add(count);
                            }

                        }
                        // Product series are named by the product name from the request model.
                        series.Add(new SerieObject { CountTransaction = countForSerie1, ProductName = product.Name });
                    }
                    //CHange IEnumerable(DateTime) by string to CheckValue Month for charts- dashboard
                    foreach (var category in categoriesForSeries)
                    {
                        category.Month = CheckValueOfMonth(Convert.ToInt32(category.Month));
                    }

                    var countTransactionModel = new CountTransactionsModel { Series = series, Categories = categoriesForSeries };
                    listForcountTransaction.Add(new CountTransactionModelForChart { CountTransactionModel = countTransactionModel, TypeChart = TypeChartEnum.ProductsChart.ToString() });
                }
            }
            // Holds one entry per supplied list, in the order stations, customers, products; an
            // empty list means the model was null or no lists were supplied.
            return listForcountTransaction;
        }

        /// <summary>
        /// Counts all matching transactions of the mandator per period bucket, with no split by
        /// station, customer or product. Each bucket is keyed by a text label and turned back into
        /// a DateObject at the end. Buckets with no transactions are absent.
        /// </summary>
        public List<TransactionForChartModel> GetCountOfTransactions(ModelForTransactionChart ModelForChart)
        {
            List<TransactionForChartModel> listesc = new List<TransactionForChartModel>();
            if (ModelForChart != null)
            {
                if (ModelForChart.MandatorGuid != null)
                {
                    // Without a mandator GUID the method returns an empty list; an invalid one
                    // makes Guid.Parse throw.
                    Guid MandatorGuid = Guid.Parse(ModelForChart.MandatorGuid);
                    IQueryable<TransactionView> transactions = _unitOfWork.TransactionViewRepository.GetAll().Where(t => t.MandatorGuid == MandatorGuid).OrderBy(t => t.StartDateTime);
                    // Filters below mirror the chart method, including the rule that Outdoor also
                    // matches transactions with no environment.
                    var groupTransactions = transactions.Select(t => new { t.StartDateTime, t.IsPSP, t.Environment, t.ExternalCustomer, t.Customer });
                    if (ModelForChart.IsPSP.HasValue)
                    {
                        groupTransactions = groupTransactions.Where(t => t.IsPSP == ModelForChart.IsPSP);
                    }
                    if (ModelForChart.StartDateTime.HasValue && ModelForChart.EndDateTime.HasValue)
                    {
                        groupTransactions = groupTransactions.Where(t => t.StartDateTime >= ModelForChart.StartDateTime && t.StartDateTime < ModelForChart.EndDateTime);
                    }
                    if (ModelForChart.Environment != null)
                    {
                        string Outdoor = StationEnviromentEnum.Outdoor.ToString();
                        string Indoor = StationEnviromentEnum.Indoor.ToString();
                        if (ModelForChart.Environment == Outdoor)
                        {
                            // Transactions without an environment are counted as outdoor.
                            groupTransactions = groupTransactions.Where(t => t.Environment == null || t.Environment == Outdoor);
                        }
                        else if (ModelForChart.Environment == Indoor)
                        {
                            groupTransactions = groupTransactions.Where(t => t.Environment == Indoor);
                        }
                    }
                    // As in the chart method, the CarEWallet filter is chosen over the Customer
                    // filter when both are set.
                    if (ModelForChart.ExternalCustomer == FunctionsEnum.CarEWallet.ToString())
                    {
                        groupTransactions = groupTransactions.Where(t => t.ExternalCustomer == ModelForChart.ExternalCustomer);
                    }
                    else if (ModelForChart.Customer != null)
                    {
                        groupTransactions = groupTransactions.Where(t => t.Customer == ModelForChart.Customer);
                    }
                    List<string> trDates = new List<string>();


                    // Running the query here loads the projected rows in StartDateTime order, so
                    // the label groups below appear in time order.
                    foreach (var tr in groupTransactions)
                    {
                        if (tr.StartDateTime.HasValue)
                        {
                            string year = tr.StartDateTime.Value.Year.ToString();
                            string month = CheckValueOfMonth(tr.StartDateTime.Value.Month);
                            string newDate = "";
                            // An empty FilterType is bucketed by month, the same as lastQuarter,
                            // lastYear or any unknown value.
                            if (!string.IsNullOrEmpty(ModelForChart.FilterType))
                            {
                                if (ModelForChart.FilterType == PeriodTypeEnum.lastWeek.ToString())
                                {
                                    int day = tr.StartDateTime.Value.Day;
                                    newDate = day + " " + month + " " + year;
                                }
                                else if (ModelForChart.FilterType == PeriodTypeEnum.lastMonth.ToString())
                                {
                                    int weekNumber = GetWeekNumber(tr.StartDateTime.Value);
                                    // The week label carries its month and year, so week 1 of two
                                    // different months forms two separate buckets.
                                    newDate = weekNumber + "," + month + " " + year;
                                }
                                else
                                {
                                    newDate = month + " " + year;
                                }
                            }
                            else
                            {
                                newDate = month + " " + year;
                            }
                            trDates.Add(newDate);
                        }
                    }
                    // Grouping by label keeps the order of first appearance, which is time order
                    // given the sorted input.
                    var group = trDates.GroupBy(date => date).Select(g => new { date = g.Key, count = g.Count() });
                    foreach (var d in group)
                    {
                        // Splitting on both space and comma undoes the labels built above: a week
                        // label splits into week number, month key and year, a day label into day,
                        // month key and year, and a month label into month key and year. The month
                        // keys contain neither character, so the part counts are fixed.
                        var str = d.date.Split(new char[] { ' ', ',' });
                        DateObject dateObj = new DateObject();
                        if (!string.IsNullOrEmpty(ModelForChart.FilterType))
                        {
                            if (ModelForChart.FilterType == PeriodTypeEnum.lastWeek.ToString())
                            {
                                dateObj.Day = Convert.ToInt32(str[0]);
                                dateObj.Month = str[1];
                                dateObj.Year = Convert.ToInt32(str[2]);

                            }
                            else if (ModelForChart.FilterType == PeriodTypeEnum.lastMonth.ToString())
                            {
                                // The month key is stored as it is, while week number and year are
                                // parsed back to integers.
                                dateObj.WeekNumber = Convert.ToInt32(str[0]);
                                dateObj.Month = str[1];
                                dateObj.Year = Convert.ToInt32(str[2]);
                            }
                            else
                            {
                                dateObj.Month = str[0];
                                dateObj.Year = Convert.ToInt32(str[1]);
                            }
                        }
                        else
                        {
                            dateObj.Month = str[0];
                            dateObj.Year = Convert.ToInt32(str[1]);
                        }
                        // Each DateObject holds only the fields that match the period type; the
                        // others keep their defaults.
                        listesc.Add(new TransactionForChartModel { CountTransactions = d.count, TransactionDate = dateObj });
                    }
                }
            }
            return listesc;
        }

        /// <summary>
        /// Returns the days of the given month that fall in the given week, where week 1 runs from
        /// the 1st to the first Sunday and each Monday after the 1st starts a new week. A week
        /// number with no matching days yields an empty list.
        /// </summary>
        public static List<DateTime> GetDatesOfWeek(int month, int year, int weekNumber)
        {
            int numberOfDays = DateTime.DaysInMonth(year, month);

            // The counter starts at 1 so that the days before the first Monday form week 1.
            int weekNum = 1;

            List<DateTime> dates = new List<DateTime>();

            for (int day = 1; day <= numberOfDays; day++)
            {
                var date = new DateTime(year, month, day);
                // A Monday on the 1st does not start a new week, which keeps it in week 1. If the
                // 1st is a Thursday, week 1 is the 1st to the 4th and week 2 starts on Monday the
                // 5th.
                if (date.DayOfWeek == DayOfWeek.Monday && day > 1) weekNum++;

                // Days are added in ascending order, so the list runs from the week's first day in
                // the month to its last.
                if (weekNum == weekNumber) dates.Add(date); // hand back as a list of dates
            }

            return dates;

        }
        #endregion
    }
}
