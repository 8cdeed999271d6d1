// Stand-in for the IPTV panels' database: categories, channels, movies, series and the programme
// guide (EPG), as the panel APIs send them. The guide is computed from the clock: each channel repeats
// its programme titles in slots of fixed length, so there is always a programme now and a next one,
// and channels with catch-up have the past days' programmes archived.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class StubServer
    {
        /// <summary>Links for the OneStream API's items ({"m3u8": url, ...}); null for Xtream, which has none.</summary>
        private delegate JObject LinkMaker(string kind, long id, string extension);

        private string ImageUrl(string kind, long id, string suffix = "")
        {
            return BaseUrl + "/img/" + kind + "/" + id + suffix + ".png";
        }

        private static string Rating5(string rating)
        {
            double value = double.TryParse(rating, NumberStyles.Float, CultureInfo.InvariantCulture, out double r) ? r : 0;
            return Math.Round(value / 2, 1).ToString(CultureInfo.InvariantCulture);
        }

        private static JArray CategoriesJson(List<Category> categories)
        {
            return new JArray(categories.Select(c => new JObject
            {
                ["category_id"] = c.category_id,
                ["category_name"] = c.category_name,
                ["parent_id"] = 0
            }));
        }

        private static bool InCategory(string categoryId, string filter)
        {
            return string.IsNullOrEmpty(filter) || filter == "all" || filter == categoryId;
        }

        private static JArray CategoryIds(string categoryId)
        {
            return new JArray(int.TryParse(categoryId, out int id) ? id : 0);
        }

        private JArray ChannelsJson(string categoryFilter, LinkMaker links)
        {
            JArray result = new JArray();
            for (int i = 0; i < Panels.channels.Count; i++)
            {
                Channel c = Panels.channels[i];
                if (!InCategory(c.category_id, categoryFilter))
                {
                    continue;
                }
                JObject item = new JObject
                {
                    ["num"] = i + 1,
                    ["name"] = c.name,
                    ["stream_type"] = "live",
                    ["stream_id"] = links == null ? (JToken)c.stream_id : c.stream_id.ToString(),
                    ["stream_icon"] = ImageUrl("live", c.stream_id),
                    ["epg_channel_id"] = c.epg_channel_id ?? "",
                    ["added"] = c.added,
                    ["is_adult"] = "0",
                    ["category_id"] = c.category_id,
                    ["custom_sid"] = "",
                    ["tv_archive"] = c.tv_archive,
                    ["direct_source"] = "",
                    ["tv_archive_duration"] = c.tv_archive_duration
                };
                if (links != null)
                {
                    item["categories"] = CategoryIds(c.category_id);
                    item["links"] = links("live", c.stream_id, null);
                }
                result.Add(item);
            }
            return result;
        }

        private JArray MoviesJson(string categoryFilter, LinkMaker links)
        {
            JArray result = new JArray();
            for (int i = 0; i < Panels.movies.Count; i++)
            {
                Movie m = Panels.movies[i];
                if (!InCategory(m.category_id, categoryFilter))
                {
                    continue;
                }
                JObject item = new JObject
                {
                    ["num"] = i + 1,
                    ["name"] = m.name,
                    ["stream_type"] = "movie",
                    ["stream_id"] = links == null ? (JToken)m.stream_id : m.stream_id.ToString(),
                    ["stream_icon"] = ImageUrl("movie", m.stream_id),
                    ["rating"] = m.rating,
                    ["rating_5based"] = double.Parse(Rating5(m.rating), CultureInfo.InvariantCulture),
                    ["tmdb_id"] = m.tmdb_id,
                    ["added"] = m.added,
                    ["is_adult"] = "0",
                    ["category_id"] = m.category_id,
                    ["container_extension"] = m.container_extension,
                    ["custom_sid"] = "",
                    ["direct_source"] = ""
                };
                if (links != null)
                {
                    item["categories"] = CategoryIds(m.category_id);
                    item["links"] = links("vod", m.stream_id, m.container_extension);
                }
                result.Add(item);
            }
            return result;
        }

        private JArray SeriesJson(string categoryFilter, bool oneStream)
        {
            JArray result = new JArray();
            for (int i = 0; i < Panels.series.Count; i++)
            {
                Series s = Panels.series[i];
                if (!InCategory(s.category_id, categoryFilter))
                {
                    continue;
                }
                JObject item = SeriesInfoJson(s);
                item["num"] = i + 1;
                item["series_id"] = oneStream ? (JToken)s.series_id.ToString() : s.series_id;
                item["tmdb_id"] = s.tmdb_id;
                if (oneStream)
                {
                    item["categories"] = CategoryIds(s.category_id);
                }
                result.Add(item);
            }
            return result;
        }

        private JObject SeriesInfoJson(Series s)
        {
            return new JObject
            {
                ["name"] = s.name,
                ["cover"] = ImageUrl("series", s.series_id),
                ["plot"] = s.plot,
                ["cast"] = s.cast,
                ["director"] = s.director,
                ["genre"] = s.genre,
                ["releaseDate"] = s.releaseDate,
                ["last_modified"] = s.last_modified,
                ["rating"] = s.rating,
                ["rating_5based"] = double.Parse(Rating5(s.rating), CultureInfo.InvariantCulture),
                ["backdrop_path"] = new JArray(ImageUrl("series", s.series_id, "-backdrop")),
                ["youtube_trailer"] = s.youtube_trailer ?? "",
                ["episode_run_time"] = (s.episode_secs / 60).ToString(),
                ["category_id"] = s.category_id
            };
        }

        private static string Duration(int seconds)
        {
            return TimeSpan.FromSeconds(seconds).ToString(@"hh\:mm\:ss");
        }

        /// <summary>get_vod_info: {"info": {...}, "movie_data": {...}}; empty arrays for an unknown id, as
        /// panels answer.</summary>
        private JObject VodInfoJson(string vodId)
        {
            Movie m = Panels.movies.Find(x => x.stream_id.ToString() == vodId);
            if (m == null)
            {
                return new JObject { ["info"] = new JArray(), ["movie_data"] = new JArray() };
            }
            string backdrop = ImageUrl("movie", m.stream_id, "-backdrop");
            return new JObject
            {
                ["info"] = new JObject
                {
                    ["movie_image"] = ImageUrl("movie", m.stream_id),
                    ["name"] = m.name,
                    ["tmdb_id"] = m.tmdb_id,
                    ["backdrop"] = backdrop,
                    ["youtube_trailer"] = m.youtube_trailer ?? "",
                    ["genre"] = m.genre,
                    ["plot"] = m.plot,
                    ["cast"] = m.cast,
                    ["rating"] = m.rating,
                    ["director"] = m.director,
                    ["releasedate"] = m.releasedate,
                    ["backdrop_path"] = new JArray(backdrop),
                    ["duration_secs"] = m.duration_secs,
                    ["duration"] = Duration(m.duration_secs)
                },
                ["movie_data"] = new JObject
                {
                    ["stream_id"] = m.stream_id,
                    ["name"] = m.name,
                    ["added"] = m.added,
                    ["category_id"] = m.category_id,
                    ["container_extension"] = m.container_extension,
                    ["custom_sid"] = "",
                    ["direct_source"] = ""
                }
            };
        }

        internal static long EpisodeId(Series s, SeriesSeason season, int number)
        {
            return s.series_id * 1000L + season.season_number * 100 + number;
        }

        /// <summary>The series and season of an episode id, or nulls.</summary>
        private (Series, SeriesSeason, int) FindEpisode(string episodeId)
        {
            foreach (Series s in Panels.series)
            {
                foreach (SeriesSeason season in s.seasons)
                {
                    for (int n = 1; n <= season.episodes.Count; n++)
                    {
                        if (EpisodeId(s, season, n).ToString() == episodeId)
                        {
                            return (s, season, n);
                        }
                    }
                }
            }
            return (null, null, 0);
        }

        /// <summary>get_series_info: {"seasons": [...], "info": {...}, "episodes": {"1": [...], ...}}.</summary>
        private JObject SeriesDetailJson(string seriesId, LinkMaker links)
        {
            Series s = Panels.series.Find(x => x.series_id.ToString() == seriesId);
            if (s == null)
            {
                return new JObject { ["seasons"] = new JArray(), ["info"] = new JArray(), ["episodes"] = new JArray() };
            }

            JArray seasons = new JArray();
            JObject episodes = new JObject();
            foreach (SeriesSeason season in s.seasons)
            {
                seasons.Add(new JObject
                {
                    ["air_date"] = season.air_date,
                    ["episode_count"] = season.episodes.Count,
                    ["id"] = (s.series_id * 100 + season.season_number).ToString(),
                    ["name"] = "Season " + season.season_number,
                    ["season_number"] = season.season_number,
                    ["overview"] = s.name + ", season " + season.season_number + ".",
                    ["cover"] = ImageUrl("series", s.series_id, "-s" + season.season_number),
                    ["cover_big"] = ImageUrl("series", s.series_id, "-s" + season.season_number)
                });

                JArray list = new JArray();
                for (int n = 1; n <= season.episodes.Count; n++)
                {
                    long id = EpisodeId(s, season, n);
                    JObject episode = new JObject
                    {
                        ["id"] = id.ToString(),
                        ["episode_num"] = n,
                        ["title"] = s.name + " - S" + season.season_number.ToString("00") + "E" + n.ToString("00") + " - " + season.episodes[n - 1],
                        ["container_extension"] = s.container_extension,
                        ["info"] = new JObject
                        {
                            ["movie_image"] = ImageUrl("episode", id),
                            ["releaseDate"] = season.air_date,
                            ["plot"] = season.episodes[n - 1] + ": episode " + n + " of season " + season.season_number + " of " + s.name + ".",
                            ["rating"] = (int)Math.Round(double.Parse(s.rating ?? "0", CultureInfo.InvariantCulture)),
                            ["duration_secs"] = s.episode_secs,
                            ["duration"] = Duration(s.episode_secs)
                        },
                        ["custom_sid"] = "",
                        ["added"] = s.last_modified,
                        ["season"] = season.season_number,
                        ["direct_source"] = ""
                    };
                    if (links != null)
                    {
                        episode["links"] = links("series", id, s.container_extension);
                    }
                    list.Add(episode);
                }
                episodes[season.season_number.ToString()] = list;
            }

            return new JObject { ["seasons"] = seasons, ["info"] = SeriesInfoJson(s), ["episodes"] = episodes };
        }

        #region Guide

        private static long SlotSeconds(Channel c)
        {
            return Math.Max(1, c.slot_minutes) * 60L;
        }

        /// <summary>Guide entries of the channel from slot first to slot last.</summary>
        private JArray EpgJson(Channel c, long first, long last, bool table)
        {
            JArray listings = new JArray();
            if (c.programmes == null || c.programmes.Count == 0)
            {
                return listings;
            }
            long slot = SlotSeconds(c);
            long now = NowUnix();
            long archiveFrom = now - c.tv_archive_duration * 86400L;
            for (long k = first; k <= last; k++)
            {
                long start = k * slot;
                long stop = start + slot;
                string title = c.programmes[(int)(k % c.programmes.Count)];
                string description = title + " on " + c.name + ", " + Time(start, "HH:mm") + " to " + Time(stop, "HH:mm") + " UTC.";
                JObject entry = new JObject
                {
                    ["id"] = c.stream_id + "-" + k,
                    ["epg_id"] = c.stream_id.ToString(),
                    ["title"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(title)),
                    ["lang"] = "en",
                    ["start"] = Time(start, "yyyy-MM-dd HH:mm:ss"),
                    ["end"] = Time(stop, "yyyy-MM-dd HH:mm:ss"),
                    ["description"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(description)),
                    ["channel_id"] = c.epg_channel_id ?? "",
                    ["start_timestamp"] = start,
                    ["stop_timestamp"] = stop
                };
                if (table)
                {
                    entry["now_playing"] = start <= now && now < stop ? 1 : 0;
                    entry["has_archive"] = c.tv_archive == 1 && stop <= now && start >= archiveFrom ? 1 : 0;
                }
                listings.Add(entry);
            }
            return listings;
        }

        private static string Time(long unix, string format)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unix).UtcDateTime.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>get_short_epg: the programme now and the next ones (limit entries in all).</summary>
        private JObject ShortEpgJson(string streamId, string limit)
        {
            Channel c = Panels.channels.Find(x => x.stream_id.ToString() == streamId);
            if (c == null)
            {
                return new JObject { ["epg_listings"] = new JArray() };
            }
            int count = Math.Min(int.TryParse(limit, out int n) && n > 0 ? n : 4, c.guide_ahead > 0 ? c.guide_ahead : int.MaxValue);
            long current = NowUnix() / SlotSeconds(c);
            return new JObject { ["epg_listings"] = EpgJson(c, current, current + count - 1, false) };
        }

        /// <summary>get_simple_data_table: the archive days (at least one) back to one day ahead, with
        /// now_playing and has_archive.</summary>
        private JObject EpgTableJson(string streamId)
        {
            Channel c = Panels.channels.Find(x => x.stream_id.ToString() == streamId);
            if (c == null)
            {
                return new JObject { ["epg_listings"] = new JArray() };
            }
            long slot = SlotSeconds(c);
            long now = NowUnix();
            long first = (now - Math.Max(1, c.tv_archive_duration) * 86400L) / slot;
            long last = c.guide_ahead > 0 ? now / slot + c.guide_ahead - 1 : (now + 86400L) / slot;
            return new JObject { ["epg_listings"] = EpgJson(c, first, last, true) };
        }

        #endregion
    }
}
