/*
 * Spawns particles into a ParticleSystem at a steady rate along the path an object moves between
 * Update calls, carrying leftover time into the next call so the rate holds at any frame length.
 */
using System;
using Microsoft.Xna.Framework;

namespace PelteLio
{
    
    public class ParticleEmitter
    {
        
        ParticleSystem particleSystem;
        
        
        float timeBetweenParticles;
        
        
        Vector3 previousPosition;
        
        float timeLeftOver;

        public ParticleEmitter(ParticleSystem particleSystem, float particlesPerSecond,
                               Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            this.timeBetweenParticles = 1.0f / particlesPerSecond;
            this.previousPosition = initialPosition;
        }


        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (dt > 0)
            {
                Vector3 velocity = (newPosition - previousPosition) / dt;

                float timeToSpend = timeLeftOver + dt;
                float currentTime = -timeLeftOver;


                // At 60 per second (interval 0.0167 s), with 0.01 s left over and a 0.05 s frame,
                // three particles appear at mu 0.13, 0.47 and 0.8, and 0.01 s carries over. A rate
                // of zero makes the interval infinite, so none appear.
                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    float mu = currentTime / dt;
                    Vector3 position = Vector3.Lerp(previousPosition, newPosition, mu);

                    particleSystem.AddParticle(position, velocity);
                }

                timeLeftOver = timeToSpend;
            }

            previousPosition = newPosition;
        }
    }
}
