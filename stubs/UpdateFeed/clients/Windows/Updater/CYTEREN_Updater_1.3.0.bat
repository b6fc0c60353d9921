: stand-in installer of the local update feed, the updater 1.3.0: it leaves updater-installed.txt beside itself
echo installed > updater-installed.txt
