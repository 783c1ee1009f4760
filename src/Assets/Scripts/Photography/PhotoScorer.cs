/*
 * Scores photos in two steps: Score fills a photo's scoresheet from blood splotches, heroes and
 * PhotoBonus objects that are within 20 units of the camera and inside its viewport. ScoreOf then
 * turns that scoresheet and a hero's popularity into a number. InView is the visibility test both
 * checks rely on.
 */
using UnityEngine;

namespace Photography
{
    public class PhotoScorer
    {
        public static void Score(ref CameraItem.PhotoInfo photo, Camera camera)
        {
            var allBloodSplotches = Object.FindObjectsOfType<Hero.BloodSplotch>();
            foreach (var blood in allBloodSplotches)
            {
                Vector3 dist = blood.transform.position - camera.transform.position;
                if (dist.magnitude < 20f && InView(camera, blood.transform.position))
                {
                    photo.scoresheet.has_blood = true;
                    // One visible splotch is enough to set the flag, so the search stops here.
                    break;
                }
            }

            int nheroesInView = 0;

            foreach (var hero in Hero.HeroBase.Listing)
            {
                Vector3 dist = hero.transform.position - camera.transform.position;
                if (dist.magnitude < 20f && InView(camera, hero.transform.position))
                {
                    photo.scoresheet.has_hero = true;
                    // A dead hero never sets hero_posing, even if it is also posing.
                    if (hero.Dead)
                        photo.scoresheet.hero_dying = true;
                    else if (hero.Posing)
                        photo.scoresheet.hero_posing = true;
                    ++nheroesInView;
                }
            }

            var allPhotoBonuses = Object.FindObjectsOfType<PhotoBonus>();
            foreach (var pb in allPhotoBonuses)
            {
                Vector3 dist = pb.transform.position - camera.transform.position;
                if (dist.magnitude < 20f && InView(camera, pb.transform.position))
                {
                    // The bonus adds to whatever the scoresheet already holds, and the flags above
                    // are only ever set, never cleared.
                    photo.scoresheet.bonus += pb.scoreValue;
                }
            }
            // Each visible hero beyond the first adds 5, so three heroes add 10, while zero or one
            // add nothing.
            photo.scoresheet.bonus += Mathf.Max(0f, (nheroesInView - 1) * 5f);
        }

        public static float ScoreOf(CameraItem.PhotoInfo photo, Hero.HeroBase.heroinfo_t info)
        {
            float score = 0f;
            if (photo.scoresheet.has_blood) score += 5f;
            // A dying hero scores only through the dying term, which pays more for less popular
            // heroes.
            if (photo.scoresheet.has_hero && !photo.scoresheet.hero_dying)
                score += 20f * info.attribute_popularity;
            if (photo.scoresheet.hero_dying) score += 30f * (1f - info.attribute_popularity);
            if (photo.scoresheet.hero_posing) score += 5f + 30f * info.attribute_popularity;
            score += photo.scoresheet.bonus * 0.7f;
            // For example, with popularity 0.5, a posing hero and no blood or bonus, the sum is 10
            // + 20 = 30, and the result is 12.
            return score * 0.4f;
        }

        public static bool InView(Camera camera, Vector3 point)
        {
            Vector3 pixel = camera.WorldToViewportPoint(point);
            // Viewport x and y run from 0 to 1 across the screen, and a negative z means the point
            // is behind the camera.
            if (pixel.x < 0f || pixel.x > 1f ||
                pixel.y < 0f || pixel.y > 1f ||
                pixel.z < 0f)
                return false;
            return true;
        }
    }
}
