/*
 * Groups a list of forecast day entries with a single DateTime, both as plain settable properties.
 */
using System;
using System.Collections.Generic;

namespace AgricultureApp
{
    public class ForcastTO
    {
        public List<ForcastDayTO> forcast { get; set; }

        public DateTime date { get; set; }
    }
}
